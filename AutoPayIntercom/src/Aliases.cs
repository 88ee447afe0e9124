// Names under which this assembly's code calls classes that stand under another name.
global using MultitaskHandlerBase = Evlatia.Network.MultitaskHandler;
global using NyxService = Evlatia.Network.MultitaskHandler;
global using MultitaskRoles = Evlatia.Network.MultitaskRoles;
global using EndpointConnection = Nyx.Network.NyxConnection;
global using WebServerConnection = Nyx.Network.MultitaskChannel;
global using AutoPayService = AutoPayTask;
global using AutoPayApiConnection = AutoPayTask;
global using AutoPaySerializer = IntercomSerializer;
global using TKSBMVBBWQGHLLZBKMCH = ByteBuffer;
global using TableSchema = DataTable;
global using DynamicRow = MineDex.DynamicRecord;
global using MineDexField = MineDex.FieldAttribute;
global using AutoPayIntegrationStatus = IntegrationStatus;
global using PaymentRecurrenceSettings = RecurrenceSettings;
global using BankAccountDetails = AutoPayIntercom.BankAccountInfo;
