// Names under which this assembly's own code calls a class that stands under another name.
global using GatewayResponse = FendaFen.AuthorizeNet.Response;
global using Buffer = ByteBuffer;
global using SFieldAttribute = MineDex.FieldAttribute;
