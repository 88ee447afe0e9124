/*
 * A bindable holder for a QuickNote and a selected time. Each setter calls NotifyChanged. Nothing
 * here links SelectedTime to the note.
 */
using MoneylenderEntities3.Records;
using Evlatia;
using System;

public class QuickNoteVM : NotifyUIBase
{
	private QuickNote _Note;

	private DateTime _SelectedTime;

	public QuickNoteVM()
	{
	}

	public QuickNote Note
	{
		get
		{
			return this._Note;
		}
		set
		{
			base.NotifyChanged<QuickNote>(() => this.Note, ref this._Note, value, (string[])null);
		}
	}

	public DateTime SelectedTime
	{
		get
		{
			return this._SelectedTime;
		}
		set
		{
			base.NotifyChanged<DateTime>(() => this.SelectedTime, ref this._SelectedTime, value, (string[])null);
		}
	}
}
