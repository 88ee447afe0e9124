using System;
using System.Linq.Expressions;

namespace MineDex
{
    /// <summary>
    /// Represents an end-point of a data-conversation: Reading and/or saving records.
    /// </summary>
    public interface IDataConnector
    {
        #region Template

        /// <summary>
        /// Constructs a template from the type passed.
        /// </summary>
        /// <typeparam name="T">Type from which obtain the <see cref="Template"/></typeparam>
        /// <returns>The generated <see cref="Template"/></returns>
        Template GetTemplate<T>();

        /// <summary>
        /// Gets the template with the name passed.
        /// </summary>
        /// <param name="TemplateName">Name of the desired template.</param>
        Template GetTemplate(string TemplateName);

        #endregion

        #region Write

        /// <summary>
        /// Saves the object passed, as a new record or over the one already stored, through the
        /// record access returned by GetSource.
        /// </summary>
        void Write(object Target);
        #endregion

        #region Delete
        
        /// <summary>
        /// Removes the stored record of the object passed; the object itself is left untouched.
        /// </summary>
        void Delete(object Target);

        #endregion

        #region Read

        /// <summary>
        /// Reads an object from it's unique identifier, constructing the type passed. 
        /// </summary>
        /// <param name="ID">Unique object identifier</param>
        /// <param name="Type">Type to be constructed</param>
        /// <returns>The restored object from the store, as a new instance of <see cref="Type"/> or null if not found</returns>
        object Read(Guid ID, Type Type);

        /// <summary>
        /// Reads an object from it's unique identifier, constructing the type passed. 
        /// </summary>
        /// <typeparam name="T">Type to be constructed</typeparam>
        /// <param name="ID">Unique object identifier</param>
        /// <returns>The restored object from the store, as a new instance of <see cref="T"/> or null if not found</returns>
        T Read<T>(Guid ID);

        /// <summary>
        /// Reads an array of objects by their unique identifiers, constructing the type passed. 
        /// </summary>
        /// <typeparam name="T">Type to be constructed</typeparam>
        /// <param name="IDs">Unique identifiers.</param>
        /// <returns>
        /// An array on instances of the constructed type.
        ///</returns>
        T[] Read<T>(Guid[] IDs);

        /// <summary>
        /// Reads all present records of the datatype passed, returning their objects restored. 
        /// </summary>
        /// <typeparam name="T">Type to be constructed</typeparam>
        /// <returns>
        /// An array on instances of the constructed type with all records.
        ///</returns>
        T[] Read<T>();

        /// <summary>
        /// Returns the total number of exiting records of type <see cref="T"/>.
        /// </summary>
        /// <typeparam name="T">Type of object to be tabulated.</typeparam>
        /// <returns>Number of records.</returns>
        long Count<T>();
        #endregion

        #region LINQ

        /// <summary>
        /// Returns all records of type <see cref="T"/> that mathes the expression predicate passed. Results are returned as an array of type <see cref="T"/>.
        /// </summary>
        /// <typeparam name="T">Type of the object to be reconstructed</typeparam>
        /// <param name="Filter">Filter expression predicate.</param>
        /// <returns>Query results, if any, otherwise null.</returns>
        T[] Matches<T>(Expression<Func<T, bool>> Filter);

        /// <summary>
        /// Returns the first record of type <see cref="T"/> that mathes the expression predicate passed. Otherwise null is returned.
        /// </summary>
        /// <typeparam name="T">Type of the object to be reconstructed</typeparam>
        /// <param name="Filter">Filter expression predicate.</param>
        /// <returns>First result in the filter, otherwise null.</returns>
        T FirstOrDefault<T>(Expression<Func<T, bool>> Filter);
        
        /// <summary>
        /// Returns the single record of type <see cref="T"/> that mathes the expression predicate passed. Otherwise null is returned.
        /// </summary>
        /// <typeparam name="T">Type of the object to be reconstructed</typeparam>
        /// <param name="Filter">Filter expression predicate.</param>
        /// <returns>Single result in the filter, otherwise null.</returns>
        T SingleOrDefault<T>(Expression<Func<T, bool>> Filter);

        #endregion

        /// <summary>
        /// Gets the interface responsible for access to data source records
        /// </summary>
        IRecordAccess GetSource();
    }
}
