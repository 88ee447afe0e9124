using System;
using System.Collections.Generic;

namespace MineDex
{
    /// <summary>
    /// Provides generic data source access methods 
    /// </summary>
    public interface IRecordAccess
    {
        #region Properties

        /// <summary>
        /// Returns the dictionary of present templates in this instance. The key of the dictionary is the name of the template.
        /// </summary>
        Dictionary<string, Template> Templates { get; }

        /// <summary>
        /// Gets the current dictionary of indexes. The key is the name of the index.
        /// </summary>
        Dictionary<string, IIndex> Indexes { get; }

        #endregion

        #region Common
        /// <summary>
        /// Resolves a template from its numeric ID rather than its name, as kept in the Templates
        /// dictionary.
        /// </summary>
        Template TemplateFromID(Int16 ID);
    	#endregion

    	#region Write

		/// <summary>
		/// Writes a new record OR updates an existing one (serialization)
		/// </summary>
		/// <param name="Record">Record to be written</param>
		void Write(Record Record);

        #endregion

        #region Delete

        /// <summary>
        /// Deletes the record passed from the data source.
        /// </summary>
        void Delete(Record Record);

        #endregion

        #region Querying

        /// <summary>
        /// Counts the records stored under the template named; the name is the same key used in
        /// Templates.
        /// </summary>
        long Count(string TypeName);

        /// <summary>
        /// Reads a record identified by its UUID
        /// </summary>
        /// <param name="ID">UUID</param>
        /// <param name="Type">Name of template to construct the record</param>
        /// <returns>Record instance or NULL.</returns>
        Record Read(Guid ID, string Type);

        /// <summary>
        /// Reads all records identifed by their UUIDs
        /// </summary>
        /// <param name="IDs">Array of UUIDs to be read</param>
        /// <param name="Type">Name of template to construct the records</param>
        /// <returns>Records instaces.</returns>
        List<Record> Read(Guid[] IDs, string Type);

        /// <summary>
        /// Reads all records.
        /// </summary>
        /// <param name="Type">Name of template to construct the records</param>
        /// <returns>Records instaces.</returns>
        List<Record> ReadAll(string Type);

        #endregion

        #region Adding Templates

        /// <summary>
        /// Registers a template so that records of its type can be written and read by name.
        /// </summary>
        void AddTemplate(Template Template);

        #endregion
    }
}
