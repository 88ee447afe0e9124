/*
 * Records whether an integration is active and the time of its last invite. The class sits in the
 * global namespace, and LastInvite stays DateTime.MinValue until it is set.
 */
using MineDex;
using Evlatia.Scheduling;
using Nyx.Network;
using Evlatia;
using System;

public class IntegrationStatus
{
	private bool isActive;
	public bool IsActive { get { return isActive; } set { isActive = value; } }
	
	private DateTime lastInvite;
	public DateTime LastInvite { get { return lastInvite; } set { lastInvite = value; } }
}
