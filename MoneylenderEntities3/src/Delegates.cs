/*
 * Declares the callback signatures for portfolio settings changes and for loan events keyed by
 * loan ID.
 */
using System;
using MoneylenderEntities3;

public delegate void SettingsChangedEventHandler(object sender, PortfolioSettings settings);
public delegate void LoanEventHandler(Guid loanID);
