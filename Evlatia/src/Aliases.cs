// Names under which this assembly's own code calls a class that stands under another name.
global using FieldMap = FieldMapping;
