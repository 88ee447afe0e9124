using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Newtonsoft.Json.Linq;

/// <summary>
/// The API's request callback, its login and its record delete.
/// </summary>
public partial class ApiRequestHandler
{
   /// <summary>
   /// Answers one request: the user is the one whose access token the query string carries (none
   /// without a valid one), the access is logged, and the path is routed.
   /// </summary>
   private string AnswerRequest(HttpListenerRequest request)
   {
      NetworkUser user = null;
      string token = request.QueryString["token"];
      if (!string.IsNullOrEmpty(token))
      {
         var access = portfolio.FirstOrDefault<ApiAccessToken>(t => t.Token == token);
         if (access != null)
         {
            user = portfolio.Read<NetworkUser>(access.NetworkUserID);
         }
      }
      LogAccess(request, user);
      return RouteRequest(request, user);
   }

   /// <summary>
   /// /login?user=&amp;password= gives a network user with the API login permission a new access
   /// token. A wrong name or password, or a user without that permission, is answered after a
   /// random delay.
   /// </summary>
   private string HandleLogin(NetworkUser authenticatedUser, HttpListenerRequest request, List<string> segments)
   {
      string loginID = request.QueryString["user"];
      string password = request.QueryString["password"];
      if (string.IsNullOrEmpty(loginID))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Moneylender API - Login</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
         response.AppendLine("<p>Supply the login ID and password of a network user with the API login permission in the query string to get an access token.  Pass the token as <b>token</b> in the query string of the other calls.</p>");
         response.AppendLine("<code>?<span style='color: blue;'>user</span>=clerk&<span style='color: blue;'>password</span>=secret</code>");
         response.AppendLine("<p>The response is a JSON object with a success Boolean and the token.</p>");
         response.AppendLine("</body></html>");
         return response.ToString();
      }

      var user = portfolio.Read<NetworkUser>().FirstOrDefault(u => string.Equals(u.LoginID, loginID, StringComparison.OrdinalIgnoreCase));
      if (user == null || !PasswordHasher.Verify(password, user.PassHash) || !user.Permissions.HasFlag(UserPermissions.ApiLogin))
      {
         RandomDelay();
         return BuildResult(false, "Unrecognized login ID and password, or the user may not use the API.");
      }

      var accessToken = new ApiAccessToken { ApiTokenID = Guid.NewGuid(), NetworkUserID = user.UserID, Token = ApiAccessToken.GenerateToken() };
      portfolio.Write(accessToken);

      var result = new JObject();
      result.Add(new JProperty("success", true));
      result.Add(new JProperty("token", accessToken.Token));
      return result.ToString();
   }

   /// <summary>
   /// /records/{table}/delete?id= removes the record (API edit permission). A loan goes with all
   /// its records; any other record of a loan has the loan recalculated from its date.
   /// </summary>
   private string DeleteTableRecord(NetworkUser authenticatedUser, HttpListenerRequest request, string templateName, List<string> segments)
   {
      // Get rid of the first element, which is the command delete.
      segments.RemoveAt(0);

      Guid id = Guid.Empty;
      if (ReadOnlyTypes.Any(m => m.Name == templateName) ||
          !Guid.TryParse(request.QueryString["id"], out id) ||
          authenticatedUser == null ||
          !authenticatedUser.Permissions.HasFlag(UserPermissions.ApiEdit))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Delete a " + templateName + " Record</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API edit permission and the key value of the record to delete in the query string.  Records of read-only tables cannot be deleted.  Deleting a loan deletes all of its records.</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=031da88c-9376-42b4-b8d7-b2fdfd186a35</code>");
         response.AppendLine("<p>The response will be a JSON object indicating success or failure and the id.</p>");
         response.AppendLine("</body></html>");
         return response.ToString();
      }

      var access = portfolio.GetSource();
      var record = access.Read(id, templateName);
      if (record != null)
      {
         if (templateName == nameof(Loan))
         {
            portfolio.deleteLoan(id);
         }
         else
         {
            access.Delete(record);
            RecalculateAfterEdit(record, DateTime.MaxValue);
         }
      }

      var result = new JObject();
      result.Add(new JProperty("success", record != null));
      result.Add(new JProperty("id", id));
      return result.ToString();
   }
}

/// <summary>
/// A field name with a value (an example field of the edit help page).
/// </summary>
public class ExampleFieldValue
{
   private string name;
   private object value;

   public void SetExampleFieldName(string fieldName) { name = fieldName; }
   public string GetExampleFieldName() => name;
   public void SetExampleValue(object fieldValue) { value = fieldValue; }
   public object GetExampleValue() => value;
}

/// <summary>
/// The names the API calls the members of MineDex's tables, rows and indexes by.
/// </summary>
internal static class ApiRecordNames
{
   public static int FieldCountOf(this DataTable table) => table.FieldCount;
   public static string FieldNameAt(this DataTable table, int index) => table.GetFieldName(index);
   public static FieldTypes FieldTypeAt(this DataTable table, int index) => table.GetFieldType(index);
   public static int FieldLengthAt(this DataTable table, int index) => table.GetFieldLength(index);
   public static IndexTypes IndexTypeAt(this DataTable table, int index) => table.GetIndexType(index);
   public static int FieldIndexOf(this DataTable table, string fieldName) => table.GetFieldIndex(fieldName);
   public static int KeyFieldIndex(this DataTable table) => table.KeyField;
   public static string TableNameOf(this DataTable table) => table.Name;
   public static object GetRowValue(this DynamicRecord row, int index) => row[index];
   public static object GetRowValue(this DynamicRecord row, string fieldName) => row[fieldName];
   public static void SetRowValue(this DynamicRecord row, int index, object value) => row[index] = value;
   public static void SetRowValue(this DynamicRecord row, string fieldName, object value) => row[fieldName] = value;
   public static DataTable TableOfRow(this DynamicRecord row) => row.Template;
   public static Guid[] FindRecordIds(this TableIndex index, IndexRequestType type, object value, string fieldName) => index.Find(type, value, fieldName);

   /// <summary>
   /// Saves a row of a record table (an API edit) as the record class it stands for, so it is
   /// written as any record of the portfolio is; a key the write assigns is set on the row.
   /// </summary>
   public static void Write(this FilePortfolio portfolio, DynamicRecord row, Type recordType)
   {
      object record = row.ToObject(recordType);
      portfolio.Write(record);
      row[row.Template.KeyField] = recordType.GetProperty(row.Template.GetFieldName(row.Template.KeyField)).GetValue(record, null);
   }
}
