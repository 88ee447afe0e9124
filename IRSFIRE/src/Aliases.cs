// Names under which this assembly's own code calls a class that stands under another name.
global using AbstractRecord = IRS_FIRE.FixedLengthCommon;
global using FinancialBase = IRS_FIRE.FixedLengthCommon;
global using Record = IRS_FIRE.FixedLengthCommon;
global using AmountsBase = IRS_FIRE.DataRecord;
global using BCFAmounts = IRS_FIRE.DataRecord;
global using AmountInfoBlock = IRS_FIRE.DataRecord;
global using B_Payee = IRS_FIRE.B_1099B;
global using DistributionFrameD = IRS_FIRE.B_1099B;
global using DistributionFrameT = IRS_FIRE.T_TransmitterControl;
global using DistributionFrameP = IRS_FIRE.A_Payer;
