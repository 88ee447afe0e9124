/*
 * Stores one API access token for a network user. The ID and user ID are marked as UUID and
 * foreign key for the data layer, and the token string is indexed so it can be found by value.
 * TokenCreated defaults to the moment the object is made.
 */
using System;
using Evlatia;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class ApiAccessToken
    {
        private Guid _insertdate;
        private Guid _networkuserid;
        private DateTime _tokencreated = DateTime.Now;
        private DateTime _tokenexpiration;
        private string _token;

        [Field(FieldTypes.UUID)]
        public Guid ApiTokenID
        {
            get => _insertdate;
            set => _insertdate = value;
        }
        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.NonUnique)]
        public Guid NetworkUserID
        {
            get => _networkuserid;
            set => _networkuserid = value;
        }
        public DateTime TokenCreated
        {
            get => _tokencreated;
            set => _tokencreated = value;
        }
        public DateTime TokenExpiration
        {
            get => _tokenexpiration;
            set => _tokenexpiration = value;
        }
        [Field(FieldTypes.VarChar, Length = 60, IndexType = IndexTypes.NonUnique)]
        public string Token
        {
            get => _token;
            set => _token = value;
        }
        public static string GenerateToken()
        {
            // Sixty random letters lower-cased, which fits the 60-character Token column.
            return TextFunctions.RandomString(60, RandomStringTypes.LargeAndSmallCaseLetters).ToLower();
        }
    }
}
