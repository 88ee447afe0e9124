// Names under which this assembly's code calls classes that stand under another name.
global using NixConnection = Evlatia.Network.MultitaskHandler;
global using Template = DataTable;
global using Record = MineDex.DynamicRecord;
global using FilterExpression = FilterCombiner;
