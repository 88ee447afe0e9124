// Names under which this assembly's code calls classes that stand under another name.
global using SQNMJCNGSNFVBTWNKXGD = Evlatia.Network.MultitaskHandler;
global using NyxService = Evlatia.Network.MultitaskHandler;
global using MultitaskRoles = Evlatia.Network.MultitaskRoles;
global using EndpointConnection = Nyx.Network.NyxConnection;
global using WebServerConnection = Nyx.Network.MultitaskChannel;
global using AutoPayService = AutoPayTask;
global using AutoPayApiConnection = AutoPayTask;
global using GNGLHZLMLFHFBVPJLPRD = IntercomSerializer;
global using TKSBMVBBWQGHLLZBKMCH = ByteBuffer;
global using TRJKWFRGCTFHJLXBFKXS = DataTable;
global using SLTCJQSPGFPXTWNGWXBR = MineDex.DynamicRecord;
global using XRWWRJMXHQCLNZNDFDNN = MineDex.FieldAttribute;
global using TVPRLRSXPZNHDRPBKRFQ = IntegrationStatus;
global using DKGWLMQNBPVVTNPWWZQV = RecurrenceSettings;
global using KDMSHHFGXGQMNJHDXFZT = AutoPayIntercom.BankAccountInfo;
