/*
 * Describes one index lookup that can be written to bytes, read back, and run against a record
 * store's index to yield matching record IDs. A separate plain holder pairs a field name, value
 * and request type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineDex.FilteredRetrieval;

namespace MineDex
{
    /// <summary>
    /// One lookup on a single template field: which field, which kind of request and which value.
    /// </summary>
    public class IndexFilterProcess : FilteredRetrieval.IFilterProcess
    {
        RecordTemplate template;
        int fieldPosition;
        IndexRequestType requestType;
        object targetValue;

        public IndexFilterProcess(RecordTemplate template)
        {
            this.template = template;
        }

        public FilterProcessType ProcessType
        {
            get
            {
                // Always Routine, and Write emits it as the first byte.
                return FilterProcessType.Routine;
            }
        }

        public int FieldPosition
        {
            get { return fieldPosition; }
            set { fieldPosition = value; }
        }

        public IndexRequestType RequestType
        {
            get { return requestType; }
            set { requestType = value; }
        }

        public object TargetValue
        {
            get { return targetValue; }
            set { targetValue = value; }
        }

        public byte[] Write()
        {
            ByteBuilder builder = new ByteBuilder();
            // Layout: one byte process type, four bytes field position in BitConverter's native
            // byte order, one byte request type, then the target value encoded by the field's type
            // and length.
            builder.Append((byte)ProcessType);
            builder.Append(BitConverter.GetBytes(FieldPosition));
            builder.Append((byte)RequestType);
            // FieldPosition must be set before writing, since it picks the type and length used to
            // encode TargetValue.
            builder.Append(RecordTemplate.WriteValue(TargetValue, template.GetFieldType(FieldPosition), template.GetFieldLength(FieldPosition)));

            return builder.ToArray();
        }

        public void Read(byte[] source, ref int sourceIndex)
        {
            // sourceIndex must point at the process-type byte, which is skipped; on return it sits
            // just past the value.
            sourceIndex++;
            FieldPosition = BitConverter.ToInt32(source, sourceIndex);
            sourceIndex += 4;
            RequestType = (IndexRequestType)source[sourceIndex++];
            // Decoding uses this instance's template, so it must describe the same fields as the
            // one used when writing.
            TargetValue = RecordTemplate.ReadValue(source, ref sourceIndex, template.GetFieldType(FieldPosition), template.GetFieldLength(FieldPosition));
        }

        public IEnumerable<Guid> Execute(IRecordAccess recordAccess)
        {
            // Asks the index kept under the template's name for IDs matching the request type and
            // value on the named field.
            return recordAccess.Indexes[template.Name].Find(RequestType, TargetValue, template.GetFieldName(FieldPosition)).AsEnumerable();
        }
    }

    /// <summary>
    /// Holds a field name, a value and a request type, with no behavior of its own.
    /// </summary>
    public class IndexRequest
    {
        string fieldName;
        object value;
        IndexRequestType queryType;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public IndexRequestType QueryType
        {
            get { return queryType; }
            set { queryType = value; }
        }
    }
}
