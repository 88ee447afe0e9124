using System;
using System.IO;

namespace MineDex
{
    /// <summary>
    /// Represents an instance of an object whose structure is unknown
    /// </summary>
    public class DynamicRecord
    {
        /// <summary>
        /// Gets the definition for the object
        /// </summary>
        private FileDefinition template;

        /// <summary>
        /// Gets the file definition that this record represents
        /// </summary>
        public FileDefinition Template
        {
            get
            {
                return template;
            }
        }

        /// <summary>
        /// Stores this instance of a dynamic record
        /// </summary>
        private object[] values;

        public bool Flagged;

        /// <summary>
        /// Set when the record is deleted; the stored row keeps the flag.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="definition">The definition of the record</param>
        public DynamicRecord(FileDefinition definition)
        {
            template = definition;

            // Each field starts with a typed default, so ToObject does not assign null to
            // properties of value types.
            values = new object[template.FieldCount];

            for (int i = 0; i < values.Length; i++)
            {
                switch (template.GetFieldType(i))
                {
                    case FieldTypes.Boolean:
                        values[i] = false;
                        break;
                    case FieldTypes.Binary:
                        // Binary fields start as a zero-filled buffer of the length defined for
                        // that field.
                        values[i] = new byte[template.GetFieldLength(i)];
                        break;
                    case FieldTypes.Byte:
                        values[i] = (byte)0;
                        break;
                    case FieldTypes.DateTime:
                        values[i] = DateTime.MinValue;
                        break;
                    case FieldTypes.Double:
                        values[i] = 0.0;
                        break;
                    case FieldTypes.Int16:
                        values[i] = (short)0;
                        break;
                    case FieldTypes.Int32:
                        values[i] = 0;
                        break;
                    case FieldTypes.Int64:
                        values[i] = (long)0;
                        break;
                    case FieldTypes.Text:
                        values[i] = "";
                        break;
                    case FieldTypes.Unicode:
                        values[i] = "";
                        break;
                    case FieldTypes.Key:
                    case FieldTypes.ForeignKey:
                    case FieldTypes.Guid:
                        // Key and ForeignKey share Guid.Empty with Guid fields until a value is
                        // assigned.
                        values[i] = Guid.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The record to copy</param>
        public DynamicRecord(DynamicRecord other)
        {
            template = other.Template;
            // The values array is copied, so assignments through either record do not affect the
            // other.
            values = (object[])other.values.Clone();
        }

        /// <summary>
        /// Converts an existing object instance into an object of this type
        /// </summary>
        /// <param name="definition">The definition of the record</param>
        /// <param name="source">The object whose properties are copied</param>
        public DynamicRecord(FileDefinition definition, object source)
            : this(definition)
        {
            Type sourceType = source.GetType();

            for(int i = 0; i < Template.FieldCount; i++)
            {
                // Properties are matched by exact field name. Fields with no matching property
                // keep their defaults.
                System.Reflection.PropertyInfo property = sourceType.GetProperty(Template.GetFieldName(i));

                if(property != null)
                {
                    // The value is stored without converting it to the field type, so a property
                    // of another type leaves a value of that type in the slot.
                    this[i] = property.GetValue(source, null);
                }
            }
        }

        /// <summary>
        /// Assigns or returns a value in the record
        /// </summary>
        /// <param name="fieldName">The name of the field</param>
        public object this[string fieldName]
        {
            get
            {
                // A name that is not recognized throws, and it is never added as a new field.
                int index = template.GetFieldIndex(fieldName);

                if (index >= 0)
                {
                    return values[index];
                }

                throw new Exception("DranoVio.File.DynamicRecord: Unable to retrieve field value because the field name was not recognized.");
            }
            set
            {
                int index = template.GetFieldIndex(fieldName);

                if (index >= 0)
                {
                    values[index] = value;
                    return;
                }

                throw new Exception("DranoVio.File.DynamicRecord: Unable to assign field value because the field name was not recognized.");
            }
        }

        /// <summary>
        /// Assigns or returns a value in the record
        /// </summary>
        /// <param name="index">The position of the field</param>
        public object this[int index]
        {
            get
            {
                if (index >= values.Length || index < 0)
                {
                    throw new Exception("DranoVio.File.DynamicRecord: Unable to retrieve value.  The index supplied was outside the scope of valid field values.");
                }

                return values[index];
            }
            set
            {
                if (index >= values.Length || index < 0)
                {
                    throw new Exception("DranoVio.File.DynamicRecord: Unable to assign value.  The index supplied was outside the scope of valid field values.");
                }

                values[index] = value;
            }
        }

        /// <summary>
        /// Assigns a new template to this instance
        /// </summary>
        /// <param name="newTemplate">The template to assign to this instance</param>
        public void SetTemplate(FileDefinition newTemplate)
        {
            // The values array is left as it is, so a template with more fields than values makes
            // the index lookups beyond the old length throw.
            template = newTemplate;
        }

        /// <summary>
        /// Converts this instance into an object
        /// </summary>
        /// <param name="targetType">The type of object to create</param>
        public object ToObject(Type targetType)
        {
            // The target type needs a public parameterless constructor for
            // Activator.CreateInstance.
            object result = Activator.CreateInstance(targetType);

            for (int i = 0; i < Template.FieldCount; i++)
            {
                System.Reflection.PropertyInfo property = targetType.GetProperty(Template.GetFieldName(i));

                if (property != null)
                {
                    // SetValue throws when the stored value's type cannot be assigned to the
                    // property.
                    property.SetValue(result, property.PropertyType.IsEnum ? Enum.ToObject(property.PropertyType, this[i]) : this[i], null);
                }
            }

            return result;
        }
    }
}
