namespace IRS_FIRE
{
    /// <summary>
    /// When implemented, this is the base for a record's data contents.
    /// </summary>
    public abstract class DataRecord
    {
        /// <summary>
        /// String is first character from Types class.
        /// </summary>
        public abstract string ToCodes();
        /// <summary>
        /// Return the section contents in formatted output.
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public abstract string ToAmounts(int length);
        /// <summary>
        /// Methods to return optional sections if exist.
        /// </summary>
        /// <returns></returns>
        public abstract string Addendum();
      
      
        /// <summary>
        /// This is a free-form value kept on every data record. Nothing in this base class reads
        /// it.
        /// </summary>
        private string _special_data;
        public string SpecialData { get { return _special_data; } set { _special_data = value; } }
    }
}
