using System;
using Evlatia;

namespace MoneylenderEntities3.Statements
{
    /// <summary>
    /// Interface specification for keyword tag replacement and conversion
    /// </summary>
    public interface ITemplateTag
    {
        /// <summary>
        /// Gets and sets the name of the tag to search into the document being generated
        /// </summary>
        string TagName { get; set; }
        /// <summary>
        /// Gets and sets the object to run .ToString() on when performing substitution
        /// </summary>
        object TagValue { get; set; }
        /// <summary>
        /// Gets and sets the full purpose and description of the tag
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// Gets and sets an optional string to format the ToString if needed
        /// </summary>
        string FormatString { get; set; }
        /// <summary>
        /// Replaces any occurence of the Tag in the given string using the TagValue and Description was the basis for each substitution
        /// </summary>
        /// <param name="Source">String to look for tags in</param>
        /// <returns>Final string with tags replaced</returns>
        string Substitute(string Source);
    }
}
