/*
 * Serves an HTTP API over an open loan portfolio. Initialize attaches the AnswerRequest callback
 * to a listener, and RouteRequest lowercases each URL path, splits it into segments and picks a
 * handler from the first one. Handlers such as HandleRecords and HandleTable remove their own
 * leading segment from the shared list and pass the rest down. Each protected handler checks the
 * caller's NetworkUser permission flags and returns an HTML usage page when the user is missing or
 * lacks the flag; otherwise it returns JSON or plain text. Record endpoints match template field
 * names to reflected record properties to convert JSON values, filter searches and recalculate
 * loans after edits, while login calls are serialized through LoginLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using MineDex;
using Newtonsoft.Json.Linq;
using MoneylenderEntities3.Records;
using System.IO;
using System.Net;
using FendaFen.NACHA;
using MoneylenderEntities3.Calculator;
using System.Threading;

/// <summary>
/// Handles incoming HTTP requests for the Moneylender API.
/// </summary>
public partial class ApiRequestHandler
{
   //--------------// PRIVATE FIELDS // -----------------//

   private MoneylenderEntities3.IPortfolioAccess portfolio;
   /// <summary>
   /// Sending options handed in by Initialize and held without being owned. SendStatement reads the
   /// sender-address choice from it and passes the whole object to the statement engine, so Stop
   /// does not dispose it.
   /// </summary>
   private StatementPrinter.SmtpEmailParameters printSettings;
   /// <summary>
   /// Listener created by Initialize and set back to null by Stop. A null value marks the stopped
   /// state and makes a later Stop return at once. Initialize builds a new server object instead of
   /// restarting an old one.
   /// </summary>
   private ApiHttpServer server;

   // Access-specific log directory name.
   private string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Moneylender Portfolios", "Access Logs");

   //--------------// PUBLIC FIELDS // -----------------//

   public System.Threading.Semaphore LoginLock = new System.Threading.Semaphore(1, 1);

   /// <summary>
   /// Static, so every instance of the handler shares this same identifier value.
   /// </summary>
   public static Guid HandlerId = new Guid("9f91ac10-b262-4f4c-9f35-1eb41e80f42d");

   /// <summary>
   /// Tables that are not listed on the records page and cannot be reached through the records API.
   /// </summary>
   public static Type[] HiddenTypes = new Type[] { typeof(MoneylenderEntities3.Records.NetworkUser), typeof(MoneylenderEntities3.Records.ApiAccessToken), typeof(MoneylenderEntities3.Records.LoanPrepaymentPenaltySetting) };

   /// <summary>
   /// Tables managed by Moneylender that can be read but not edited.
   /// </summary>
   public static Type[] ReadOnlyTypes = new Type[] { typeof(MoneylenderEntities3.Records.LoanAccount), typeof(MoneylenderEntities3.Records.LoanTransaction), typeof(MoneylenderEntities3.Records.BinaryBlock) };

   //--------------// INITIALIZATION // -----------------//

   /// <summary>
   /// Initializes the handler and starts listening on the portfolio's API port.
   /// </summary>
   /// <param name="innerMlp">Open Moneylender portfolio.</param>
   /// <param name="printEngine">Print settings to use when statements are sent (will not be disposed by this object).</param>
   /// <param name="logFolder">Directory that receives the daily access logs.</param>
   public void Initialize(MoneylenderEntities3.IPortfolioAccess innerMlp, StatementPrinter.SmtpEmailParameters printEngine, string logFolder)
   {
      // The portfolio and print settings are stored before the listener starts, because the
      // registered callback can be invoked once StartListening returns and the handlers read these
      // fields.
      this.portfolio = innerMlp;
      this.printSettings = printEngine;
      // The server is built with the constructor argument 2 and gets its request callback before
      // listening begins, so the callback is in place before the port opens.
      this.server = new ApiHttpServer(2);
      this.server.SetRequestCallback(new ApiHttpServer.ApiRequestCallback(AnswerRequest));
      // The port comes from the portfolio's own settings, so each portfolio listens on the port
      // configured for it.
      this.server.StartListening(innerMlp.PortfolioSettings.ApiPort);
      // Replaces the CommonDocuments default from the field initializer. LogAccess reads this
      // field on every call and creates the folder when it is missing, so the folder does not have
      // to exist beforehand.
      this.logDirectory = logFolder;
   }

   //--------------// PRIVATE METHODS // -----------------//

   private void RandomDelay()
   {
      // Random.Next excludes its upper bound, so the calling thread sleeps for 800 to 1999
      // milliseconds. The value comes from the shared random source instead of a new seed on each
      // call.
      System.Threading.Thread.Sleep(Evlatia.TextFunctions.GetSharedRandom().Next(800, 2000));
   }

   /// <summary>
   /// Appends one tab-separated line per request to a file named for the current day, and writes a
   /// header first when that day's file is new. Before writing, the query string has its tabs
   /// replaced, everything after password= cut on /login, and token values blanked. The user column
   /// reads no-auth when no NetworkUser was resolved, and favicon requests are not written.
   /// </summary>
   private void LogAccess(HttpListenerRequest web, NetworkUser networkUser)
   {
      // The folder is checked on every call instead of once at startup, so a folder removed while
      // the handler runs is recreated on the next request.
      if (!System.IO.Directory.Exists(logDirectory))
      {
         System.IO.Directory.CreateDirectory(logDirectory);
      }

      // The yyyy-MM-dd stamp keeps file names sortable, and because it uses DateTime.Today,
      // requests after midnight go into a new file that gets its own header.
      string logFile = Path.Combine(logDirectory, "Moneylender API Access Log " + DateTime.Today.ToString("yyyy-MM-dd") + ".log");

      // The header row names the five tab-separated columns written below, so the file can be
      // opened as a table.
      if (!System.IO.File.Exists(logFile))
      {
         System.IO.File.AppendAllText(logFile, "Moneylender API Access Log\r\nDatetime\tClient\tUser\tPath\tQuery\r\n");
      }

      // Url.Query includes the leading question mark when a query is present. The empty-string
      // fallback keeps the scrubbing steps below working when there is no query.
      string temp = (web.Url.Query ?? "");
      // Tabs are the column separator, so a tab left in the query would push text into the wrong
      // column.
      temp = temp.Replace("\t", " "); //Avoid tab matching issues.

      // Clear username and password for login call.
      if (web.Url.LocalPath == "/login" && temp.Contains("password="))
      {
         // Keeps the nine characters of password= and drops everything after them, including any
         // later parameters: ?user=a&password=b&x=1 becomes ?user=a&password=.
         temp = temp.Substring(0, temp.IndexOf("password=") + 9);
      }

      // Keep access tokens out of the log.
      int tokenIndex = temp.IndexOf("token=");
      // Only the value is blanked; the parameter name and anything after the next ampersand stay.
      // For ?a=1&token=xyz&b=2, tokenIndex is 5, the kept prefix is the first 11 characters
      // ?a=1&token=, and &b=2 is appended, giving ?a=1&token=&b=2. With no later ampersand,
      // everything after token= is dropped.
      if (tokenIndex >= 0)
      {
         int tokenEnd = temp.IndexOf('&', tokenIndex);
         temp = temp.Substring(0, tokenIndex + 6) + (tokenEnd >= 0 ? temp.Substring(tokenEnd) : "");
      }

      // Columns follow the header order. The timestamp uses the current culture's default format,
      // and the user appears as LoginID followed by UserName in parentheses.
      string logValue = DateTime.Now.ToString() 
         + "\t" + web.RemoteEndPoint.ToString() + "\t" 
         + (networkUser == null ? "no-auth\t" : networkUser.LoginID + " (" + networkUser.UserName + ")\t")
         +  web.Url.LocalPath + "\t" + temp + "\t\r\n";

      // Don't add favicon requests to the log.
      if (web.Url.LocalPath != "/favicon.ico")
      {
         System.IO.File.AppendAllText(logFile, logValue);
      }
   }

   /// <summary>
   /// Returns the whole response body as a string. Every handler runs inside the try block, so any
   /// exception thrown on the way down becomes a plain-text message instead of reaching the server.
   /// </summary>
   private string RouteRequest(System.Net.HttpListenerRequest request, MoneylenderEntities3.Records.NetworkUser authenticatedUser)
   {
      try
      {
         // Lowercasing happens once here, so every later command and table comparison is
         // case-insensitive. Empty pieces are removed: /Records/Loan/all/ yields the list records,
         // loan, all.
         List<string> segments = request.Url.LocalPath.ToLower().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();

         if (segments.Count > 0)
         {
            // Only the first segment chooses the endpoint. An empty path or an unknown first
            // segment falls through to RenderMainPage.
            switch (segments[0])
            {

               // WaitOne blocks, so concurrent login requests queue here and run one at a time,
               // while the other endpoints do not take this semaphore. The result is captured in a
               // local so that the release in the finally block runs before the return.
               case "login":

                  // Login calls are serialized through a one-slot semaphore, released also when
                  // the login call throws.
                  this.LoginLock.WaitOne();
                  string result;
                  try { result = HandleLogin(authenticatedUser, request, segments); }
                  finally { this.LoginLock.Release(); }

                  return result;


               // Record requests get the lowercased segments, and HandleRecords matches table
               // names against lowered template keys.
               case "records":

                  return HandleRecords(authenticatedUser, request, segments);


               // Statements, payoff and the payment calculator each check for the execute
               // permission inside their own handler.
               case "statements":

                  return SendStatement(authenticatedUser, request, segments);


               case "calculate":

                  // Full recalculation requires the edit permission, not execute; RecalculateLoan
                  // checks it itself.
                  return RecalculateLoan(authenticatedUser, request, segments);


               case "payoff":

                  return CalculatePayoff(authenticatedUser, request, segments);


               case "paymentcalculator":

                  return CalculatePayment(authenticatedUser, request, segments);


               case "attachment":

                  // Attachment requests are routed one level further by HandleAttachment into
                  // upload or download.
                  return HandleAttachment(authenticatedUser, request, segments);


            }
            
         }
         
         // No matching path
         return RenderMainPage(authenticatedUser, request, segments);

      }
      catch (Exception ex)
      {
         // Only the exception message is returned, as the normal response body. For example, an
         // empty body on an edit makes JObject.Parse throw and comes back as this text instead of
         // the success JSON.
         return "There was an error processing your request: " + ex.Message;
      }
   }

   //--------------// PUBLIC METHODS // -----------------//

   /// <summary>
   /// Stops the handler and frees resources.  This method puts the system into an uninitialized state.  
   /// The Initialize method must be called to start up again.
   /// </summary>
   public void Stop()
   {
      // A null server means the handler is already stopped, so calling Stop again does nothing.
      // After Stop, Initialize must run to create and start a new listener.
      if (this.server == null) return;

      this.server.StopListening();
      this.server = null;
   }

   /// <summary>
   /// Received when an invalid/unhandled API endpoint is referenced.  
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string RenderMainPage(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {
      // Fixed HTML index. The user, request and segments are not read, so the same page comes back
      // for the root path and for any unrecognized first segment.
      var response = new StringBuilder();
      response.AppendLine("<html><body>");
      response.AppendLine("<h1>Moneylender API</h1>");
      response.AppendLine("<p>Ready to receive requests.</p>");
      response.AppendLine("<p><a href=\"/login\">login</a> - provide credentials to get an access token.</p>");
      response.AppendLine("<p><a href=\"/records\">records</a> - read and write records in the portfolio.</p>");
      response.AppendLine("<p><a href=\"/statements\">statements</a> - send statements for loans.</p>");
      response.AppendLine("<p><a href=\"/calculate\">calculate</a> - Clear and recompute all generated transactions to force reset the balances for a loan.</p>");
      response.AppendLine("<p><a href=\"/payoff\">payoff</a> - Calculate a payoff amount for a loan for a specific date.</p>");
      response.AppendLine("<p><a href=\"/paymentCalculator\">paymentCalculator</a> - Calculate the regular payment based on loan amount, schedule, rate and number of payments.</p>");
      response.AppendLine("<p><a href=\"/attachment\">attachment</a> - Download and upload files attached to loans.</p>");

      response.AppendLine("</body></html>");

      return response.ToString();
   }

   /// <summary>
   /// Callback for requests in the /records folder.  Dispatches to the matching table or lists the available tables.
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string HandleRecords(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Get rid of the first segment ("records");
      segments.RemoveAt(0);

      // Determine if the user is requesting an API version of a valid table
      var db = portfolio.GetSource();
      // Segment zero now holds the table name in lowercase. Template keys are lowered before the
      // comparison, so /records/LOAN and /records/loan reach the same table, and HandleTable
      // receives the key with its stored casing.
      if (segments.Count > 0)
      {
         foreach (var templateName in db.Templates)
         {
            if (templateName.Key.ToLower() == segments[0])
            {
               string hiddenName = templateName.Key;
               // Hidden types are matched by class name against the stored key. Breaking out of
               // the loop sends the caller to the table list, which leaves those tables out too,
               // so a hidden table looks the same as one that does not exist.
               if (HiddenTypes.Any(m => m.Name == hiddenName)) break;

               //Root of the thing to do, handle the record
               return HandleTable(authenticatedUser, request, templateName.Key, segments);
            }
         }
      }

      #region Render List of Records Tables

      // Reached when no table segment was given, when the name matches no template, or when it
      // names a hidden table.
      var response = new StringBuilder();
      response.AppendLine("<html><body>");
      response.AppendLine("<h1>Moneylender API - Records</h1>");
      response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
      response.AppendLine("<p>Table names are case insensitive.</p>");
      response.AppendLine("<p>Access available for these tables in the portfolio database:</p>");
      response.AppendLine("<ul>");

      // Keys are sorted by name and hidden tables are skipped with the same name test used above.
      // Each link keeps the key's stored casing, which routing accepts because matching ignores
      // case.
      foreach (var templateName in db.Templates.Keys.OrderBy(m => m))
      {
         string n = templateName;
         //skip the hidden tables.
         if (HiddenTypes.Any(m => m.Name == n)) continue;

         response.AppendLine("<li><a href=\"/records/" + n + "\">" + n + "</a></li>");
      }

      response.AppendLine("</ul>");
      response.AppendLine("</body></html>");

      #endregion

      // Return
      return response.ToString();

   }

   /// <summary>
   /// Resolves the record class for a table name, or null if there is none.
   /// </summary>
   /// <param name="typeName"></param>
   /// <returns></returns>
   private Type GetRecordType(string typeName)
   {
      // Type.GetType with a namespace-qualified name and no assembly searches the calling assembly
      // and the core library, so record classes from this assembly resolve on the first attempt.
      Type t = Type.GetType("MoneylenderEntities3.Records." + typeName);
      if (t == null)
      {
         // The second attempt adds the full name of the assembly that holds AchBatch, so tables
         // whose classes live in that library also resolve. When neither lookup finds a type, the
         // method returns null.
         t = Type.GetType("FendaFen.NACHA." + typeName + ", " + typeof(FendaFen.NACHA.AchBatch).Assembly.FullName);
      }
      if (t == null) return null;

      return t;
   }

   /// <summary>
   /// Handles a request for a specific template (account type) path.
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <returns></returns>
   private string HandleTable(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the table name.
      segments.RemoveAt(0);

      // Read-only status is matched by class name against the table key. Here it only changes the
      // help text; EditRecord repeats the same test to refuse writes.
      bool readOnly = ReadOnlyTypes.Any(m => m.Name == templateName);

      #region All Records

      // Each command is compared with the lowercased next segment in a fixed order: all, read,
      // count, edit, search, delete. The first match handles the request and gets the list with
      // the command still at index 0, and each command handler removes it.
      if (segments.Count > 0)
      {

         if (segments[0] == "all")
         {
            return ReadAllRecords(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      #region Read Record

      if (segments.Count > 0)
      {

         if (segments[0] == "read")
         {
            return ReadRecord(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      #region Read Count

      if (segments.Count > 0)
      {

         if (segments[0] == "count")
         {
            return CountRecords(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      #region Edit Record

      if (segments.Count > 0)
      {

         if (segments[0] == "edit")
         {
            return EditRecord(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      #region Search

      if (segments.Count > 0)
      {

         if (segments[0] == "search")
         {
            return SearchRecords(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      #region Delete

      if (segments.Count > 0)
      {

         if (segments[0] == "delete")
         {
            return DeleteTableRecord(authenticatedUser, request, templateName, segments);
         }

      }
      #endregion

      // Show how to call this URL
      ApiRecordTable template = portfolio.GetSource().Templates[templateName];


      // Reached for a bare table path or an unknown command. The page lists the command links and
      // then every template field with its storage type, size, index and enum details.
      var response = new StringBuilder();
      response.AppendLine("<html><body>");
      response.AppendLine("<h1>Moneylender API - " + templateName + "</h1>");
      response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a></p>");
      response.AppendLine("<p>Available URLs to read data from this table:<br/><a href=\"/records/" + templateName + "/all\">all</a> to read the entire table,<br/><a href=\"/records/" + templateName + "/read\">read</a> to retrieve a specific record by key value,<br/><a href=\"/records/" + templateName + "/search\">search</a> to retrieve records that match search criteria (all payments matching a single loan, for example),</br><a href=\"/records/" + templateName + "/count\">count</a> to get the total number of records in this table.</p>");

      if (readOnly)
      {
         response.AppendLine("<p>This table is read-only.  Moneylender manages these records.</p>");
      }
      else
      {
         response.AppendLine("<p>Available URLs to edit the data in this table:<br/><a href=\"/records/" + templateName + "/edit\">edit</a> to create or edit a record,<br/><a href=\"/records/" + templateName + "/delete\">delete</a> to remove a record.</p>");
      }

      response.AppendLine("<p>Available fields of the " + templateName + " record:</p>");
      response.AppendLine("<ul>");

      // The record class supplies the attributes and enum types for each field. The loop below
      // expects every template field name to have a public property of the same name on that
      // class.
      Type classType = GetRecordType(templateName);

      for (int i = 0; i < template.FieldCountOf(); i++)
      {
         var field = template.FieldNameAt(i);
         var nfo = classType.GetProperty(field);
         string extraInfo = "";

         FieldTypes fType = template.FieldTypeAt(i);
         // Length is shown in bytes for binary-text fields and in characters for Text and UTF8
         // fields. Other field types show no length.
         if (fType == FieldTypes.BytesText)
         {
            extraInfo = " (" + template.FieldLengthAt(i).ToString() + " bytes)";
         }
         if (fType == FieldTypes.Text)
         {
            extraInfo = " (" + template.FieldLengthAt(i).ToString() + " characters)";
         }
         if (fType == FieldTypes.UTF8)
         {
            extraInfo = " (" + template.FieldLengthAt(i).ToString() + " characters)";
         }

         // Fields that carry CalculatedFieldMarker are shown in a different colour and marked as
         // generated. EditRecord skips these fields both when saving and when building its example
         // body.
         bool managed = nfo.CustomAttributes.Any(m => m.AttributeType == typeof(CalculatedFieldMarker));
         if (managed)
         {
            extraInfo += " - do not set, Moneylender generated";
         }

         string color = managed ? "960" : "000";

         // The wording follows the save rule in ConvertJsonValue: without DateFieldMarker, a saved
         // date loses its time part.
         if (fType == FieldTypes.Date)
         {
            if (!nfo.CustomAttributes.Any(m => m.AttributeType == typeof(DateFieldMarker)))
            {
               extraInfo += " - date only, time is automatically truncated";
            }
            else
            {
               extraInfo += " - date and time";
            }
         }


         string indexInfo = "";
         // Any index type other than None marks the field as indexed. SearchRecords uses the same
         // test to decide which filters go to the index.
         if (template.IndexTypeAt(i) != MineDex.IndexTypes.None)
         {
            indexInfo = " <span style=\"color: green;\">*indexed*</span>";
         }

         response.Append("<li style=\"color: #" + color + ";\"><em>" + field + "</em>" + indexInfo + " - " + fType.ToString() + extraInfo);

         // For enum properties every named value is listed with its number, because jsonToEnum
         // accepts either form when records are saved or searched.
         if (nfo.PropertyType.IsEnum)
         {
            response.AppendLine("\r\nEnumeration Type: " + nfo.PropertyType.Name);

            var ebase = Enum.GetUnderlyingType(nfo.PropertyType);
            
            // The Flags check looks at the attribute instances on the enum type itself, so a
            // bit-flag enum is announced before its members are listed.
            if (nfo.PropertyType.GetCustomAttributes().Any(m => m.GetType() == typeof(FlagsAttribute)))
            {
               response.AppendLine(" (Enum is Bit Flag)");
            }

            response.AppendLine("<br/>\r\n<ul>");

            foreach (var evalue in Enum.GetValues(nfo.PropertyType))
            {
               long val = 0;
               // A boxed enum value can be unboxed as its underlying integer type, so the switch
               // picks the cast that matches that type. For any other underlying type, val stays
               // 0.
               switch (ebase.Name)
               {
                  case "Byte":
                     val = (byte)evalue;
                     break;
                  case "Int16":
                     val = (Int16)evalue;
                     break;
                  case "Int32":
                     val = (Int32)evalue;
                     break;
                  case "Int64":
                     val = (Int64)evalue;
                     break;
               }
               response.AppendLine("<li>" + Enum.GetName(nfo.PropertyType, evalue) + " = " + val.ToString() + "</li>");
            }

            response.AppendLine("</ul>");
         }

         response.AppendLine("</li>");
      }

      response.AppendLine("</ul>");

      response.AppendLine("</body></html>");

      return response.ToString();

   }

   /// <summary>
   /// Request to get all records as JSON from a specific account type.
   /// 
   /// Required segment 0: all
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string ReadAllRecords(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the command all.
      segments.RemoveAt(0);
      
      // A missing user or missing read permission returns an HTML usage page instead of an error
      // object, so a JSON client sees HTML in that case.
      if (authenticatedUser == null ||
          !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiRead))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Retrieve All " + templateName + " Records</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API read permission to read all the records in the " + templateName + " table.</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa</code>");

         response.AppendLine("</body></html>");

         return response.ToString();
      }

      JArray results = new JArray();

      var access = portfolio.GetSource();
      var template = access.Templates[templateName];

      // Every row of the table is loaded and turned into one JSON object. The property names and
      // their order follow the template fields, and each value is whatever GetRowValue returns for
      // that field index.
      foreach (var record in access.ReadAll(templateName))
      {
         JObject recordJson = new JObject();
         for (int i = 0; i < template.FieldCountOf(); i++)
         {
            recordJson.Add(new JProperty(template.FieldNameAt(i), record.GetRowValue(i)));
         }
         results.Add(recordJson);
      }

      return results.ToString();

   }

   /// <summary>
   /// Request to get single record in JSON by ID.  Requires a query string parameter of 
   /// id={GUID KEY Value}
   /// 
   /// Required segment 0: read
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string ReadRecord(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the command read.
      segments.RemoveAt(0);

      Guid id = Guid.Empty;
      // The id is parsed first, so a missing or malformed id shows the usage page even to a caller
      // who has permission.
      if (!Guid.TryParse(request.QueryString["id"], out id) || 
          authenticatedUser == null || 
          !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiRead))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Retrieve a " + templateName + " Record by ID</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API read permission to read a single records in the " + templateName + " table.</p>");
         response.AppendLine("<p>Pass the key value of the desired record in the query string as the id, for example:<br/><code>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=031da88c-9376-42b4-b8d7-b2fdfd186a35</code></p>");
         response.AppendLine("<p>The response will be JSON.  Either an empty object if a record with the specified ID doesn't exist, or the requested record.</p>");
         response.AppendLine("</body></html>");

         return response.ToString();
      }

      var access = portfolio.GetSource();

      // A missing record leaves the JSON object empty, and the caller gets {} instead of an error.
      var record = access.Read(id, templateName);

      JObject recordJson = new JObject();
      
      if (record != null)
      {
         var template = access.Templates[templateName];
         for (int i = 0; i < template.FieldCountOf(); i++)
         {
            recordJson.Add(new JProperty(template.FieldNameAt(i), record.GetRowValue(i)));
         }
      }
      return recordJson.ToString();

   }

   /// <summary>
   /// Request to perform a search on individual fields in a record.  Record must specify filter objects
   /// in the body of the request, so must be POST.  Query string only accepts login token.
   /// 
   /// Required segment 0: search
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string SearchRecords(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the command search.
      segments.RemoveAt(0);

      //Validate access and parameters.
      if (authenticatedUser == null ||
          !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiRead))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Search " + templateName + " Records</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API read permission to search the records in the " + templateName + " table.</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa</code>");
         response.AppendLine("<p>You must also supply a JSON array of one or more filters for the fields of the record in the request body.  A filter is comprised of the field, comparison, and value properties.</p>");
         response.AppendLine("<p>If you are only supplying one filter, you can omit the array brackets.</p>");
         response.AppendLine("<p>Valid comparison values are:</p><ul>");
         response.AppendLine("<li>Equal - record matches the filter if the field of a record is equivalent to the specified value.</li>");
         response.AppendLine("<li>Contains - only valid on text and unicode fields, a record is a match if the specified field contains the supplied value, case insensitive.</li>");
         response.AppendLine("<li>Less - a match if the record field is lower than the specified value.</li>");
         response.AppendLine("<li>Greater - a match if the record is greater than the specified value.</li>");
         response.AppendLine("<li>LessOrEqual - a match if the record is less or equivalent to the specified value.</li>");
         response.AppendLine("<li>GreaterOrEqual - a match if the record field is equal or greater than the specified value.</li></ul>");

         response.AppendLine("<p>A search for payments during the 2020 calendar year might have this JSON in the request body, for example:</p>");
         response.AppendLine("<code>[{<br/>\"field\": \"PaymentDate\",<br/>\"comparison\": \"Less\",<br/>\"value\": \"1-1-2021\"<br/>},<br/>{<br/>\"field\": \"PaymentDate\",<br/>\"comparison\": \"GreaterOrEqual\",<br/>\"value\": \"1-1-2020\"<br/>}]</code>");

         response.AppendLine("<p>Moneylender's file system will use any indexes to optimize the list of records to retrieve.  "
                              + "A filter on an indexed field will run very quickly.  The records matching indexed fields are then "
                              + "loaded.  Any filters on non-indexed fields are then run on the loaded records.  The final list of "
                              + "records that match all the supplied filters is returned.  You can mix indexed and non-indexed filters "
                              + "without any negative impact to efficiency."
                            + "</p>");

         response.AppendLine("<p>A search for all payments on a specific loan would use the equals comparison on the LoanID.  The LoanID field is indexed on almost all records, "
                            + "so requesting records for a specific loan is usually very efficient:</p>");
         response.AppendLine("<code>{<br/>\"field\": \"LoanID\",<br/>\"comparison\": \"Equal\",<br/>\"value\": \"1c2454ad-d3c8-456c-97a5-d841a20dee40\"<br/>}</code>");

         response.AppendLine("</body></html>");

         return response.ToString();
      }

      #region Retrieve and Parse the JSON in the request body that describes the search

      string jsonFilters = "";
      // The body is read in full and trimmed, so leading whitespace cannot hide the bracket or
      // brace that chooses array or single-object parsing. A body that starts with anything else
      // yields no filters and gets the message below.
      using (StreamReader reader = new StreamReader(request.InputStream)) { jsonFilters = reader.ReadToEnd(); }
      jsonFilters = jsonFilters.Trim();

      var access = portfolio.GetSource();

      var template = access.Templates[templateName];
      Type tipe = GetRecordType(templateName);


      List<SearchFilter> filters = new List<SearchFilter>();

      try
      {
         if (jsonFilters.StartsWith("["))
         {
            foreach (JToken token in JArray.Parse(jsonFilters).Children())
            {
               // ParseFilter returns null for a field not in the template, and those entries are
               // skipped; a malformed entry throws and is reported through the catch below.
               SearchFilter filter = ParseFilter(token as JObject, template, tipe);
               if (filter != null) filters.Add(filter);
            }
         }
         else if (jsonFilters.StartsWith("{"))
         {
            SearchFilter filter = ParseFilter(JObject.Parse(jsonFilters), template, tipe);
            if (filter != null) filters.Add(filter);
         }

      }
      catch (Exception ex)
      {
         return "Unable to parse the supplied filter data as a single JSON filter object or " +
            "an array of JSON filter objects. (" + ex.Message + ")";
      }

      // Reached for an empty body, non-JSON text, or filters that all named unknown fields.
      if (filters.Count < 1)
      {
         return "No valid filters in request body.  Ensure at least one valid JSON filter object " +
            "on a field in the " + templateName + " record is supplied in the request body.";
      }

      #endregion

      #region Perform Search
      // Holds the running intersection of record ids from the indexed filters. It stays null until
      // an indexed filter runs, and a null value later means the whole table is read.
      Guid[] result = null;

      foreach (SearchFilter filter in filters)
      {
         //Check if the field has an index.
         if (template.IndexTypeAt(template.FieldIndexOf(filter.FieldName)) == MineDex.IndexTypes.None)
         {
            //Not indexed, applied to the loaded records below.
            continue;
         }

         // The index is asked for ids using the comparison kind from GetIndexRequestType and the
         // value already converted to the field's type.
         var searchResult = access.Indexes[templateName].FindRecordIds(filter.GetIndexRequestType(), filter.Value, filter.FieldName);

         if (searchResult.Length == 0)
         {
            //If a filter doesn't match, we don't have to continue searching.
            //Return an empty JSON array to the caller.
            return (new JArray()).ToString();
         }

         if (result == null)
         {
            result = searchResult;
         }
         else
         {
            // A record must appear in every indexed result: ids {A, B, C} intersected with {B, C,
            // D} leave {B, C}.
            result = result.Intersect(searchResult).ToArray();
         }
         
      }

      List<ApiRecordRow> resultRecords = null;
      // With no indexed filter, every row of the table is loaded, so a search on non-indexed
      // fields only costs a full read.
      if (result == null) { resultRecords = access.ReadAll(templateName); } else { resultRecords = access.Read(result, templateName); }

      //Go through and perform all the filters on the loaded records.
      for (int i = resultRecords.Count() - 1; i >= 0; i--)
      {
         // Walking from the end lets RemoveAt drop the current row without moving rows not yet
         // visited. Every filter is checked again here, including the indexed ones used above, so
         // the final list satisfies all of them. The first filter that fails removes the row and
         // ends the inner loop.
         ApiRecordRow filterRecord = resultRecords[i];

         // Go through the filters in order to choose this record
         foreach (SearchFilter filter in filters)
         {
            // Remove the record if it doesn't match
            if (!filter.Matches(filterRecord))
            {
               resultRecords.RemoveAt(i);
               break;
            }
         }
      }

      #endregion

      #region Render JSON output

      // Output has the same shape as ReadAllRecords: one object per matching row, with fields in
      // template order.
      JArray results = new JArray();

      foreach (var record in resultRecords)
      {
         JObject recordJson = new JObject();
         for (int i = 0; i < template.FieldCountOf(); i++)
         {
            recordJson.Add(new JProperty(template.FieldNameAt(i), record.GetRowValue(i)));
         }
         results.Add(recordJson);
      }

      #endregion

      // Done!
      return results.ToString();

   }

   /// <summary>
   /// Builds a search filter from a JSON filter object with field, comparison and value properties.
   /// Returns null if the field is not part of the record.
   /// </summary>
   /// <param name="filterData"></param>
   /// <param name="template"></param>
   /// <param name="recordType"></param>
   /// <returns></returns>
   private SearchFilter ParseFilter(JObject filterData, ApiRecordTable template, Type recordType)
   {
      // The field and comparison properties are required; a missing one leaves GetValue returning
      // null, and calling ToObject on it throws, which SearchRecords reports as a parse failure.
      // Enum.Parse matches SearchOptions names with case and also accepts numeric strings.
      SearchFilter filter = new SearchFilter();
      filter.FieldName = filterData.GetValue("field").ToObject<string>();
      filter.Search = (SearchOptions)Enum.Parse(typeof(SearchOptions), filterData.GetValue("comparison").ToObject<string>());

      // GetProperty matches the field name with case, so a filter must use the record's exact
      // casing. The value is converted to the field's stored type so that CompareTo in Matches
      // compares like with like.
      PropertyInfo nfo = recordType.GetProperty(filter.FieldName);
      filter.Value = ConvertJsonValue(template.FieldIndexOf(filter.FieldName), filterData.GetValue("value"), template, nfo);

      // Compare enumerations by their raw values.
      if (nfo.PropertyType.IsEnum)
      {
         // A name given as text comes back from jsonToEnum as a boxed enum, while a number comes
         // back as the raw integer type. Unboxing either one as the underlying type leaves Value
         // as a plain integer of that type in both cases.
         switch (Enum.GetUnderlyingType(nfo.PropertyType).Name)
         {
            case "Byte":
               filter.Value = (byte)filter.Value;
               break;
            case "Int16":
               filter.Value = (Int16)filter.Value;
               break;
            case "Int32":
               filter.Value = (Int32)filter.Value;
               break;
            case "Int64":
               filter.Value = (Int64)filter.Value;
               break;
         }
      }

      // Only fields present in the template produce a filter; SearchRecords drops the null.
      if (template.FieldIndexOf(filter.FieldName) >= 0)
      {
         return filter;
      }

      return null;
   }

   /// <summary>
   /// Represents a single search filter object provided in a JSON search request.
   /// </summary>
   public class SearchFilter
   {
      /// <summary>
      /// Property and column name of the field being filtered; it is used for reflection, index
      /// lookup and GetRowValue.
      /// </summary>
      public string FieldName { get; set; }
      public SearchOptions Search { get; set; }
      /// <summary>
      /// Already converted to the field's storage type by ParseFilter, so it can be compared
      /// directly with row values and sent to the index.
      /// </summary>
      public object Value { get; set; }

      /// <summary>
      /// Returns the indexing comparison type based on the operation of this filter.  Use
      /// this value to request subsets of records from an index, for example.
      /// </summary>
      /// <returns>Indexing comparison type the database should use when this filter is applied.</returns>
      public MineDex.IndexRequestType GetIndexRequestType()
      {
         // Maps each comparison to the request kind the index understands. An undefined option
         // value, which Enum.Parse produces from a numeric string outside the declared members,
         // lands in the default branch and throws.
         switch (this.Search)
         {
            case SearchOptions.Contains:
               return MineDex.IndexRequestType.Contains;
            case SearchOptions.Equal:
               return MineDex.IndexRequestType.Exact;
            case SearchOptions.Greater:
               return MineDex.IndexRequestType.MaximumExclusive;
            case SearchOptions.GreaterOrEqual:
               return MineDex.IndexRequestType.MaximumInclusive;
            case SearchOptions.Less:
               return MineDex.IndexRequestType.MinimumExclusive;
            case SearchOptions.LessOrEqual:
               return MineDex.IndexRequestType.MinimumInclusive;
            default:
               throw new Exception("Invalid search option.");
         }
      }

      /// <summary>
      /// Returns true if the filter operation matches the supplied record.  Use this to filter against a record
      /// when the database can't filter on an indexed field, for example.
      /// </summary>
      /// <param name="testRecord"></param>
      /// <returns>Boolean indicating a match or not.</returns>
      public bool Matches(ApiRecordRow testRecord)
      {
         // The row value is read by field name. Ordering comparisons rely on both sides having the
         // same comparable type, which the conversion in ParseFilter arranges. Example: a decimal
         // field holding 120 against a filter value of 100 gives CompareTo greater than 0, so
         // Greater and GreaterOrEqual match and the other comparisons do not.
         object testValue = testRecord.GetRowValue(this.FieldName);

         switch (this.Search)
         {
            case SearchOptions.Contains:
               // Contains compares the lowered ToString text of both sides, so it works on any
               // field type and is false when either side is null: a field holding Alpha Beta
               // matches a filter value of beta.
               return (testValue != null && Value != null && testValue.ToString().ToLower().Contains(Value.ToString().ToLower()));
            case SearchOptions.Equal:
               return ((IComparable)testValue).CompareTo(Value) == 0;
            case SearchOptions.Greater:
               return ((IComparable)testValue).CompareTo(Value) > 0;
            case SearchOptions.GreaterOrEqual:
               return ((IComparable)testValue).CompareTo(Value) >= 0;
            case SearchOptions.Less:
               return ((IComparable)testValue).CompareTo(Value) < 0;
            case SearchOptions.LessOrEqual:
               return ((IComparable)testValue).CompareTo(Value) <= 0;
            default:
               return false;
         }
      }
   }

   /// <summary>
   /// Comparison kinds accepted in a filter's comparison property. Besides the names, Enum.Parse
   /// also accepts their numeric forms as strings.
   /// </summary>
   public enum SearchOptions : byte
   {
      Equal = 0x0,
      Contains = 0x1,
      Less = 0x2,
      Greater = 0x3,
      LessOrEqual = 0x4,
      GreaterOrEqual = 0x5
   }

   /// <summary>
   /// Request to return the total record count for a specific table in the portfolio.
   /// 
   /// Required segment 0: count
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string CountRecords(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the command count.
      segments.RemoveAt(0);
      
      if (authenticatedUser == null || 
          !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiRead))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Count of " + templateName + " Records</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API read permission to get the number of records in the " + templateName + " table.</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa</code>");
         response.AppendLine("</body></html>");
         return response.ToString();
      }

      // The count is found by loading the whole table and is returned as bare digits instead of a
      // JSON object.
      return portfolio.GetSource().ReadAll(templateName).Count.ToString();

   }

   /// <summary>
   /// Request to create or edit a record in the portfolio.  This method requires a POST with JSON data.  If a matching ID is found in the supplied data,
   /// the record with the matching ID will be edited.  If no record is found, or the ID is empty, a new record is created.  Submit a JSON object 
   /// with the field names and values to save in the request body of a POST.
   /// 
   /// Required segment 0: edit
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="templateName"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string EditRecord(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, string templateName, List<string> segments)
   {

      // Get rid of the first element, which is the command edit.
      segments.RemoveAt(0);
      
      // This check runs before authentication, so even a caller with edit permission only gets
      // this page for managed tables, and nothing is written.
      if (ReadOnlyTypes.Any(m => m.Name == templateName))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Create and Edit " + templateName + " Records</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>This table is read-only.  The values for these records are managed by Moneylender.  You can read these records but not create, edit or delete them.</p>");
         response.AppendLine("</body></html>");

         return response.ToString();
      }

      var template = portfolio.GetSource().Templates[templateName];
      
      JObject newRecData = new JObject();

      Type tipe = GetRecordType(templateName);

      //Show EDIT information
      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiEdit))
      {
         // The example body is built each time from the live template. Calculated fields and key
         // fields are left out, and every other field gets a sample value of its storage type, so
         // the page follows the current schema.
         for (int i = 0; i < template.FieldCountOf(); i++)
         {
            ExampleFieldValue filter = new ExampleFieldValue();
            filter.SetExampleFieldName(template.FieldNameAt(i));
            
            var retProperty = tipe.GetProperty(filter.GetExampleFieldName());

            bool serverManaged = (retProperty.CustomAttributes.Any(m => m.AttributeType == typeof(CalculatedFieldMarker)));

            if (serverManaged)
            {
               continue;
            }

            if (retProperty.PropertyType.IsEnum)
            {
               var eBase = Enum.GetUnderlyingType(retProperty.PropertyType);

               var enumValues = Enum.GetValues(retProperty.PropertyType);
               // Enum samples pick a random defined value and, with even odds, show it either as
               // its number or as its name, because both forms are accepted on save.
               var randomEnumValue = enumValues.GetValue(Evlatia.TextFunctions.GetSharedRandom().Next(0, enumValues.Length));
               if (Evlatia.TextFunctions.GetSharedRandom().NextDouble() > 0.5)
               {
                  //Use a raw enum value 0,1, etc.
                  int eVal = 0;
                  // Only byte, Int16 and Int32 bases are handled, so an enum of any other base
                  // shows 0 as its numeric sample.
                  switch (eBase.Name)
                  {
                     case "Byte":
                        eVal = (byte)randomEnumValue;
                        break;
                     case "Int16":
                        eVal = (Int16)randomEnumValue;
                        break;
                     case "Int32":
                        eVal = (Int32)randomEnumValue;
                        break;
                  }

                  filter.SetExampleValue(eVal);
               }
               else
               {
                  filter.SetExampleValue(Enum.GetName(retProperty.PropertyType, randomEnumValue));
               }

            }
            else
            {

               switch (template.FieldTypeAt(i))
               {
                  
                  // continue here skips to the next field and bypasses the Add below, so the key
                  // field never appears in the sample body; the key is supplied through the id
                  // instead.
                  case FieldTypes.Key:
                     continue;
                  case FieldTypes.Logic:
                     filter.SetExampleValue(Evlatia.TextFunctions.GetSharedRandom().NextDouble() > 0.5);
                     break;
                  case FieldTypes.Byte:
                     // Next excludes its upper bound, so the sample byte ranges from 0 to 254.
                     filter.SetExampleValue((byte)(Evlatia.TextFunctions.GetSharedRandom().Next(0, 255)));
                     break;
                  case FieldTypes.Date:
                     filter.SetExampleValue(DateTime.Today);
                     break;
                  case FieldTypes.Double:
                  case FieldTypes.Decimal:
                     // Double and decimal fields get a random sample from 0 up to, but not
                     // including, 5000.
                     filter.SetExampleValue(Evlatia.TextFunctions.GetSharedRandom().NextDouble() * 5000);
                     break;
                  case FieldTypes.UUID:
                  case FieldTypes.Key128:
                     filter.SetExampleValue(Guid.NewGuid());
                     break;
                  case FieldTypes.Int:
                  case FieldTypes.Long:
                  case FieldTypes.Short:
                     filter.SetExampleValue(Evlatia.TextFunctions.GetSharedRandom().Next(0, 5000));
                     break;
                  case FieldTypes.Text:
                  case FieldTypes.UTF8:
                     filter.SetExampleValue("A roof is a hat for a house.");
                     break;
                  case FieldTypes.BytesText:
                     filter.SetExampleValue("{base64 encoded binary data}");
                     break;

               }

            }

            newRecData.Add(new JProperty(filter.GetExampleFieldName(), filter.GetExampleValue()));
         }

         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Create and Edit " + templateName + " Records</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/records\">Records Page</a> - <a href=\"/records/" + templateName + "\">" + templateName + "</a></p>");
         response.AppendLine("<p>Supply a valid token for a user with the API edit permission in the query string.</p>");
         response.AppendLine("<p>You can edit an existing record by supplying an \"id\" value in the query string, or by specifying the primary key value for an existing record in the key field of the data submitted.  If an ID value is supplied in both the querystring and the JSON object in the request body, the querystring ID is used.</p>");
         response.AppendLine("<p>Field names are (probably) case sensitive, so be sure to match case when supplying values.</p>");
         response.AppendLine("<p>Supply a JSON object in the request body with the fields you wish to set.  For an existing record, omitted fields are unmodified.  For a new record, omitted fields will retain their default values.</p>");
         response.AppendLine("<code>");
         response.AppendLine("QueryString to edit a record:<br/>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=60b1fb63-d3d7-4b5e-84cd-bba73bb4ed99 (or put the value in the key field in the submitted data)<br/><br/>");
         response.AppendLine("QueryString to create a record (omit a key value from the query string as well as the body data):<br/>?<span style='color: blue;'>token</span>=aaaaaaaaaa<br/>");
         response.AppendLine("<br/>");
         response.AppendLine("Request body:<br/>");
         response.Append(newRecData.ToString().Replace("\r\n", "<br/>\r\n"));
         response.AppendLine("</code>");
         response.AppendLine("<p>The response will be a JSON object indicating success or failure as well as the primary key value of new or existing record:</p>");
         response.AppendLine("<code>");
         newRecData = new JObject();
         newRecData.Add(new JProperty("success", true));
         newRecData.Add(new JProperty("id", Guid.NewGuid()));
         response.Append(newRecData.ToString().Replace("\r\n", "<br/>\r\n"));
         response.AppendLine("</code>");
         
         response.AppendLine("</body></html>");

         return response.ToString();
      }


      // Stays false and the id stays empty unless the write below completes, so these are the
      // values the caller sees when no body was processed.
      bool success = false;

      // Key value of the saved record.
      Guid id = Guid.Empty;

      Guid idFromQS = Guid.Empty;
      // An id in the query string takes priority. An id that is present but does not parse becomes
      // Guid.Empty, and because the string was not empty, the body's key is ignored too, so that
      // request follows the new-record path.
      string idFromQSValue = request.QueryString.Get("id");
      if (!string.IsNullOrEmpty(idFromQSValue) && !Guid.TryParse(idFromQSValue, out idFromQS)) idFromQS = Guid.Empty;

      // Deserialize the data
      string json = "";
      using (StreamReader reader = new StreamReader(request.InputStream))
      {
         // The body must hold a single JSON object. An empty body makes JObject.Parse throw, and
         // RouteRequest returns the error text in place of the JSON result.
         json = reader.ReadToEnd();
      }

      if (json != null)
      {
         // Deserialize the JSON
         JObject jsonData = JObject.Parse(json);

         // The key is looked up in the body under the template's key field name, and it is used
         // only when the query string had no id at all. Example: with no id in the query and a
         // body key of K, record K is loaded and edited.
         string idFieldName = template.FieldNameAt(template.KeyFieldIndex());
         Guid idFromPost = jsonData.Value<Guid>(idFieldName);
         if (idFromPost != Guid.Empty && string.IsNullOrEmpty(idFromQSValue) && idFromQS == Guid.Empty) idFromQS = idFromPost;

         ApiRecordRow rd = null;
         // MaxValue stands for no earlier state. For a new record, EarlierOf in
         // RecalculateAfterEdit then picks the saved record's own date.
         DateTime dPskCheck = DateTime.MaxValue;


         // An id that matches no stored record also ends with a new row below, and the key set
         // after the field loop gives that new row the requested id.
         if (!Guid.Empty.Equals(idFromQS))
         {
            rd = portfolio.GetSource().Read(idFromQS, template.TableNameOf());
         }

         if (rd == null)
         {
            rd = new ApiRecordRow(template);
         }
         else
         {
            // DB_PSK Validation
            dPskCheck = GetEffectiveDate(rd);
         }

         // Render all the fields.
         for (int i = 0; i < template.FieldCountOf(); i++)
         {
            try
            {
               string fieldName = template.FieldNameAt(i);

               // Body property names match template fields without regard to case, while the
               // reflected property lookup uses the template's own spelling of the name.
               JProperty jProp = jsonData.Property(fieldName, StringComparison.CurrentCultureIgnoreCase);
               if (jProp == null) continue;  //Skip any properties that aren't specified by the caller

               System.Reflection.PropertyInfo pInfo = tipe.GetProperty(fieldName);
               // Calculated fields are ignored even when the caller sends them, so generated
               // values cannot be overwritten through the API.
               if (pInfo.CustomAttributes.Any(m => m.AttributeType == typeof(CalculatedFieldMarker)))
               {
                  continue;  //Can't set automatic fields.
               }

               // A failed conversion in any single field aborts the whole request before anything
               // is written. A null result, which comes from a field type with no conversion,
               // leaves that field unchanged.
               object newVal = ConvertJsonValue(i, jProp.Value, template, pInfo);
               
               if (newVal != null)
               {
                  rd.SetRowValue(i, newVal);
               }

            }
            catch
            {
               // Parse errors result in failure for the whole request.
               var failure = new JObject();
               // A parse failure returns success false with an empty id, whether the request was
               // meant to edit an existing record or create a new one.
               failure.Add(new JProperty("success", false));
               failure.Add(new JProperty("id", Guid.Empty));
               return failure.ToString();
            }
         }

         //Always make sure the ID of the record is correct.
         rd.SetRowValue(template.KeyFieldIndex(), idFromQS);

         //Set the account number automatically on a loan if it is not set.
         if (template.TableNameOf() == nameof(Loan) && 
            string.IsNullOrEmpty((string)rd.GetRowValue(nameof(Loan.AccountNumber))))
         {
            // Only a loan with an empty AccountNumber gets the portfolio's next account number, so
            // a number supplied by the caller is kept.
            rd.SetRowValue(nameof(Loan.AccountNumber), portfolio.nextAccountNumber());
         }


         //Write the record.
         ((FileBasedPortfolio)portfolio).Write(rd, tipe);
         // The key is read back after the write and returned. When it differs from the requested
         // id, as for a record created without one, the new-loan check below treats the saved loan
         // as new. The cast above requires the portfolio to be a FileBasedPortfolio.
         id = (Guid)rd.GetRowValue(template.KeyFieldIndex());
         success = true;

         // DB_PSK Validation
         RecalculateAfterEdit(rd, dPskCheck);

         //New loan, call for a subsequent calculation
         if (template.TableNameOf() == nameof(Loan) && idFromQS != id)
         {
            // Recalculation from the edited date has already run above; this call additionally
            // tells the portfolio a new loan exists.
            portfolio.NoteNewLoan(id);
         }
      }

      // Build response JSON
      var result = new JObject();
      result.Add(new JProperty("success", success));
      result.Add(new JProperty("id", id));
      return result.ToString();

   }

   /// <summary>
   /// Perform type conversion from the JSON text to strongly typed value for Moneylender to store in its binary format.
   /// </summary>
   /// <param name="fieldIndex"></param>
   /// <param name="fieldData"></param>
   /// <param name="targetTable"></param>
   /// <returns></returns>
   public object ConvertJsonValue(int fieldIndex, Newtonsoft.Json.Linq.JToken fieldData, ApiRecordTable targetTable, System.Reflection.PropertyInfo nfo)
   {

      // Special handling for enumerations in the object model.
      if (nfo != null && nfo.PropertyType != null && nfo.PropertyType.IsEnum)
      {
         // Enum properties bypass the field-type switch and return whatever jsonToEnum produces:
         // the raw integer for a number or the parsed enum for a name.
         return jsonToEnum(fieldData, nfo.PropertyType);
      }

      //convert JSON type into field type, given field index.
      FieldTypes fType = targetTable.FieldTypeAt(fieldIndex);

      // Each storage type maps to the matching Json.NET conversion, which throws on values it
      // cannot convert. EditRecord turns that exception into a failed save, and SearchRecords into
      // a parse error.
      switch (fType)
      {

         case FieldTypes.BytesText:
            byte[] data;
            try
            {
               // Malformed base64 does not fail the request; the field is stored as an empty byte
               // array.
               data = Convert.FromBase64String(fieldData.ToObject<string>());
            }
            catch
            {
               data = new byte[0];
            }
            return data;
         case FieldTypes.Logic:
            return fieldData.ToObject<bool>();
         case FieldTypes.Byte:
            return fieldData.ToObject<byte>();
         case FieldTypes.Date:

            // Date fields are truncated to just a date unless the property carries the time attribute.
            var pInfo = nfo;
            // Without DateFieldMarker, .Date keeps only the day: a value at 14:30 is stored as
            // midnight of the same day. With the marker, the full time is kept.
            if (!pInfo.CustomAttributes.Any(m => m.AttributeType == typeof(DateFieldMarker)))
            {
               return fieldData.ToObject<DateTime>().Date;
            }

            return fieldData.ToObject<DateTime>();
         case FieldTypes.Decimal:
            return fieldData.ToObject<Decimal>();
         case FieldTypes.Double:
            return fieldData.ToObject<double>();
         case FieldTypes.UUID:
         case FieldTypes.Key:
         case FieldTypes.Key128:
            return fieldData.ToObject<Guid>();
         case FieldTypes.Text:
         case FieldTypes.UTF8:
            return fieldData.ToObject<string>();
         case FieldTypes.Short:
            return fieldData.ToObject<Int16>();
         case FieldTypes.Int:
            return fieldData.ToObject<Int32>();
         case FieldTypes.Long:
            return fieldData.ToObject<Int64>();
         // Field types without a case return null, and EditRecord then leaves the field as it was.
         default:
            return null;

      }

   }

   /// <summary>
   /// Tries a number first. ToObject with Int64? throws for non-numeric text such as a name, and
   /// the catch then parses the text as an enum name, matching case. A number is narrowed to the
   /// enum's underlying type. A JSON null, an empty name, or an underlying type other than the four
   /// listed ends at the exception below.
   /// </summary>
   public object jsonToEnum(Newtonsoft.Json.Linq.JToken target, Type enumType)
   {
      try
      {
         Type eBase = Enum.GetUnderlyingType(enumType);

         // Try the IntXX forms (enum values) before the string variants
         Int64? value = target.ToObject<Int64?>();
         if (value.HasValue)
         {
            switch (eBase.Name)
            {
               case "Byte":
                  return (byte)value.Value;
               case "Int16":
                  return (Int16)value.Value;
               case "Int32":
                  return (Int32)value.Value;
               case "Int64":
                  return (Int64)value.Value;
            }
         }
      }
      catch
      {
         // Try the string forms
         var enumName = target.ToObject<string>();
         if (!string.IsNullOrEmpty(enumName)) return Enum.Parse(enumType, enumName);
      }

      throw new Exception("Value for enumeration is incorrect.");
   }

   /// <summary>
   /// Recalculates the loan a saved record belongs to, starting from the date affected by the edit.
   /// </summary>
   /// <param name="savedRecord">The record after it has been written.</param>
   /// <param name="rdate">Effective date of the record from before it was written.</param>
   private void RecalculateAfterEdit(ApiRecordRow savedRecord, DateTime rdate)
   {

      // Only tables that have a LoanID field trigger recalculation. The field name comes from
      // Payment, but it is looked up on whichever table the saved row belongs to.
      if (savedRecord.TableOfRow().FieldIndexOf(nameof(Payment.LoanID)) >= 0)
      {

         // The earlier of the new and old effective dates is used, so moving a payment forward
         // from the 10th to the 20th of a month, or back from the 20th to the 10th, both
         // recalculate from the 10th.
         DateTime adj = Evlatia.Common.EarlierOf(GetEffectiveDate(savedRecord), rdate);

         // The one-day step back is skipped at DateTime.MinValue, because subtracting a day there
         // would throw. Tables that GetEffectiveDate does not list return MinValue, so their loans
         // are recalculated from MinValue.
         if (adj > DateTime.MinValue.AddDays(1))
         {
            // Start one day before the affected date.
            adj = adj.AddDays(-1);
         }

         // Recalculates the loan named by the saved row's LoanID, starting from the adjusted date.
         portfolio.calculateLoan((Guid)savedRecord.GetRowValue(nameof(Payment.LoanID)), adj);
      }
   }

   /// <summary>
   /// Returns the date for the DB_PSK check.  Checks the record type of the saved record and grabs the appropriate effective or entered date field.
   /// </summary>
   /// <param name="savedRecord"></param>
   /// <returns></returns>
   private DateTime GetEffectiveDate(ApiRecordRow savedRecord)
   {
      // Each listed table supplies the date from which its change affects the loan, and
      // LoanSpecialSetting uses the earlier of its two dates. It is called on the stored record
      // before an edit and on the saved record after it. Unlisted tables return MinValue.
      switch (savedRecord.TableOfRow().TableNameOf())
      {
         case nameof(Payment):
            return (DateTime)savedRecord.GetRowValue(nameof(Payment.PaymentDate));

         case nameof(LoanEscrowSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanEscrowSetting.StartDate));

         case nameof(LoanInterestSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanInterestSetting.FirstInstance));

         case nameof(LoanLateFeeSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanLateFeeSetting.EffectiveDate));

         case nameof(LoanLenderSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanLenderSetting.InterestBegins));

         case nameof(LoanOtherFeeSettings):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanOtherFeeSettings.FirstInstance));

         case nameof(LoanPaymentSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanPaymentSetting.FirstInstance));

         case nameof(LoanPrincipalSetting):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanPrincipalSetting.DatePaid));

         case nameof(LoanAdjustment):
            return (DateTime)savedRecord.GetRowValue(nameof(LoanAdjustment.AdjustmentDate));

         case nameof(LoanSpecialSetting):
            return Evlatia.Common.EarlierOf((DateTime)savedRecord.GetRowValue(nameof(LoanSpecialSetting.ReturnToNormalDate)),
                                                   (DateTime)savedRecord.GetRowValue(nameof(LoanSpecialSetting.ForbearanceBeginningDate))
                                                  );
         default:
            return DateTime.MinValue;
      }
   }

   /// <summary>
   /// Perform a statement creation and send operation based on the query string.
   /// </summary>
   /// <param name="authenticatedUser"></param>
   /// <param name="request"></param>
   /// <param name="segments"></param>
   /// <returns></returns>
   private string SendStatement(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      Guid templateId = Guid.Empty;
      Guid loanId = Guid.Empty;

      // Both ids are parsed before the permission check but only used after it. passedValidation
      // is true only when the template id and the loan id both parse.
      bool passedValidation = Guid.TryParse(request.QueryString["template"], out templateId);
      passedValidation = passedValidation && Guid.TryParse(request.QueryString["loan"], out loanId);

      // Callers without the execute permission get the HTML usage page, whatever the query string
      // contains.
      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiExecute))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Moneylender API - Statements</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
         response.AppendLine("<p>Use this URL to have Moneylender generate and send email statements.  You'll need to supply the ID for the statement template the send, as well as the ID for the loan.  Moneylender will generate the specified statement using the details of the specified loan and attempt to send that statement to the borrower's email address.</p>");
         response.AppendLine("<p>Supply the template id and loan id in the query string.  Moneylender will reply with the success or failure of sending the chosen template in the context of the specified loan.</p>");

         response.AppendLine("<code>Example Query String:<br/>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>template</span>=7c5f2d04-7f60-4b97-ad72-144403774665&<span style='color: blue;'>loan</span>=25ac596a-6b37-47fb-b99a-6c736f5860a5</code>");
         response.AppendLine("<p>The response will contain a success Boolean and a message with details if success if false.</p>");
         var responsej = new JObject();
         responsej.Add(new JProperty("success", false));
         responsej.Add(new JProperty("message", "Failure message from SMTP server: This server requires authentication to send messages.  Error Code 5.7.9"));
         response.AppendLine("<code>" + responsej.ToString().Replace("\r\n", "<br/>\r\n") + "</code>");

         response.AppendLine("<p>Failure to send mail usually indicates a problem with the SMTP settings found in Moneylender under File > Moneylender Settings > Email tab on the host computer, or a configuration issue with the mail service provide.  Refer to the Moneylender User's Guide for details about <a href=\"https://docs.lending-help.example/help3/topics/MoneylenderSettingsEmail.aspx\">setting up SMTP settings</a> and normal configurations for popular email services.</p>");
         response.AppendLine("<p>Example of a successful response:</p><code>{<br/>\"success\": true,<br/>\"message\": \"Message sent successfully.\"<br/>}");
         
         response.AppendLine("</body></html>");
         return response.ToString();
      }

      if (!passedValidation)
      {
         var response = new JObject();
         response.Add(new JProperty("success", false));
         response.Add(new JProperty("message", "No valid 'template' or 'loan' in the querystring."));
         return response.ToString();
      }



      // The template must exist and be a statement type, and the loan must exist. Each failure
      // returns its own JSON message before the engine is built.
      var template = this.portfolio.Read<Template>(templateId);
      if (template == null)
      {
         var response = new JObject();
         response.Add(new JProperty("success", false));
         response.Add(new JProperty("message", "The specified template could not be found."));
         return response.ToString();
      }

      if (template.TemplateType != MoneylenderEntities3.TemplateType.Statement)
      {
         var response = new JObject();
         response.Add(new JProperty("success", false));
         response.Add(new JProperty("message", "The specified template is not a statement type.  Only Statement/Letter/Notice templates can be sent using the API."));
         return response.ToString();
      }

      var loan = this.portfolio.Read<Loan>(loanId);
      if (loan == null)
      {
         var response = new JObject();
         response.Add(new JProperty("success", false));
         response.Add(new JProperty("message", "Unable to locate a valid loan for the supplied ID."));
         return response.ToString();
      }

      // Build Engine
      StatementPrinter genEngine = new StatementPrinter(template, this.portfolio, DateTime.Now, DateTime.Now);
      genEngine.AdditionalPrintData = null;

      // Build Context
      LoanRecordSet context = new LoanRecordSet(this.portfolio, loan);

      string errorInfo = "";
      bool emailSendSuccess = false;

      try
      {
         // Get email recipient addresses from the loan- servicing borrower and all CC borrowers.
         string toAddresses = (context.ServicingBorrower.EmailAddress ?? "").Trim();
         // The servicing borrower's address starts the list. Each non-primary borrower marked for
         // statement copies adds its address after a semicolon, but only if the address contains
         // both an at sign and a dot. A missing borrower record or empty address is skipped, so
         // two valid addresses come out as first;second.
         foreach (MoneylenderEntities3.Records.LoanBorrowerSetting cBorrower in context.BorrowerSettings.Where(m => !m.IsPrimary && m.AlwaysCCBorrowerOnStatements))
         {
            MoneylenderEntities3.Records.Borrower cBorrowerRecord = this.portfolio.Read<Borrower>(cBorrower.BorrowerID);

            if (cBorrowerRecord != null && !string.IsNullOrEmpty(cBorrowerRecord.EmailAddress) && cBorrowerRecord.EmailAddress.Contains("@") && cBorrowerRecord.EmailAddress.Contains("."))
            {
               toAddresses += ";" + cBorrowerRecord.EmailAddress.Trim();
            }
         }

         // Sender and reply-to are both the servicing lender's address when the settings say to
         // send from the lender, otherwise the configured SMTP address. The borrower's PDF
         // password is passed only when the template asks for password protection.
         emailSendSuccess = genEngine.SendEmail(printSettings.SendEmailFromLender ? context.ServicingLender.EmailAddress : printSettings.SmtpEmailAddress,
                                                toAddresses,
                                                printSettings.SendEmailFromLender ? context.ServicingLender.EmailAddress : printSettings.SmtpEmailAddress,
                                                loan,
                                                template.PdfPassword ? context.ServicingBorrower.EmailPdfPassword : null,
                                                printSettings,
                                                out errorInfo
                                                );
      }
      catch
      {
         // Any exception during recipient building or sending replaces errorInfo with this general
         // message, and success stays false.
         errorInfo = "Exception during mail send, check borrower and lender email addresses, loan details, and SMTP settings.";
      }

      // On success, any text SendEmail wrote into errorInfo is replaced by a fixed confirmation.
      if (emailSendSuccess) { errorInfo = "Message sent successfully."; }
      var retInfo = new JObject();
      retInfo.Add(new JProperty("success", emailSendSuccess));
      retInfo.Add(new JProperty("message", errorInfo));
      return retInfo.ToString();
   }

   private string RecalculateLoan(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Get rid of the first segment ("calculate");
      segments.RemoveAt(0);

      // Full recalculation requires the edit permission; callers without it get the HTML usage
      // page.
      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiEdit))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Recalculate a Loan Balance</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
         response.AppendLine("<p>Supply a token with API Edit permissions and id for an existing loan in the query string to perform a full reclaculation on a loan.  Editing or creating records that affect a loan's balance will usually trigger a partial recalculation automatically.  This partial recalculation is less resource intensive than a full recalculation because it only calculates the loan starting with the date affected by the edits.  A full recalculation, as performed by this routine, will regenerate the entire transaction history on the loan.</p>");
         response.AppendLine("<p>Moneylender has several mechanisms to efficiently refresh the balances on loans whether a portfolio is left open continuously or it is closed and opened frequently.  It should rarely be necessary to fully recalculate a loan balance.  Most often, it is needed when upgrades to Moneylender need to adjust outdated balance calculations from previous versions.</p>");
         response.AppendLine("<p>Example Request:</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=193f8d3a-f54f-4237-8b54-eb2d6ee0a3e4</code>");
         response.AppendLine("<p>The response will be a single \"success\" boolean indicating whether the loan was recomputed or not.  If success is false, it probably means the id supplied in the query string didn't match an existing loan.</p>");
         response.AppendLine("<p>Example Response:</p>");
         response.AppendLine("<code>{<br/>\"success\": true<br/>}</code>");

         response.AppendLine("</body></html>");
         return response.ToString();
      }

      // Parse the ID supplied by the caller
      Guid idFromQS = Guid.Empty;
      string idFromQSValue = request.QueryString.Get("id");
      // A missing or unparseable id becomes Guid.Empty, and the lookup below is skipped.
      if (!string.IsNullOrEmpty(idFromQSValue) && !Guid.TryParse(idFromQSValue, out idFromQS)) idFromQS = Guid.Empty;

      // Retrieve the loan.
      MoneylenderEntities3.Records.Loan record = null;
      if (!Guid.Empty.Equals(idFromQS))
      {
         record = this.portfolio.Read<Loan>(idFromQS);
      }

      bool result = false;
      // success only reports that the loan was found and recalculated from the start, because
      // calculateLoan is called without a start date.
      if (record != null)
      {
         // Calculate
         this.portfolio.calculateLoan(record.LoanID);
         result = true;
      }
      // Build response JSON
      var response2 = new JObject();
      response2.Add(new JProperty("success", result));
      return response2.ToString();


   }

   private string CalculatePayoff(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Get rid of the first segment ("payoff");
      segments.RemoveAt(0);

      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiExecute))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Calculate a Payoff Quote</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
         response.AppendLine("<p>Supply a token with API Execute permissions, an id for an existing loan, and the target payoff date in the query string to get a precise payoff amount for the specified loan.</p>");
         response.AppendLine("<p>A loan's ledger balance approximates a loan's payoff amount, but it does not include a variety of other payoff considerations.  The payoff amount returned by this operation will include per-diem interest up to the supplied date, deficiency in the escrow balance, fees scheduled for collection when the loan closes, etc.</p>");
         response.AppendLine("<p>Example Request:</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>loan</span>=193f8d3a-f54f-4237-8b54-eb2d6ee0a3e4&<span style='color: blue;'>date</span>=10-05-2021</code>");
         response.AppendLine("<p>You can optionally supply some additional information to the payoff calculator in the query string.  Set <b>dayinterest</b> to true if you want the calculator to earn interest for the day of closing, default is false.  Set <b>skipfuturelate</b> to tru if you want the calculator to remove any late fees that occur after the current system date, default is false.  Set <b>payofffee</b> to a dollar amount to be added to the payoff quote as an extra fee you will charge to close the loan.</p>");
         response.AppendLine("<p>Example Request with all parameters:</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>loan</span>=193f8d3a-f54f-4237-8b54-eb2d6ee0a3e4&<span style='color: blue;'>date</span>=10-05-2021&<span style='color: blue;'>dayinterest</span>=true&<span style='color: blue;'>skipfuturelate</span>=true&<span style='color: blue;'>payofffee</span>=500</code>");
         response.AppendLine("<p>The response will include the payoff amount, and the details of the various factors that contributed to the total payoff amount.</p>");

         response.AppendLine("<p>Example Response:</p>");
         var responsejson = new JObject();
         responsejson.Add(new JProperty("ClosingFees", 35));
         responsejson.Add(new JProperty("DailyInterest", 18.62));
         responsejson.Add(new JProperty("DailyInterestDescription", "Not Applicable"));
         responsejson.Add(new JProperty("Fees", 18));
         responsejson.Add(new JProperty("Interest", 7.65));
         responsejson.Add(new JProperty("InterestOnDayOfClosing", false));
         responsejson.Add(new JProperty("ItemizedClosingFees", ""));
         responsejson.Add(new JProperty("NegativeEscrowBalance", 0.0));
         responsejson.Add(new JProperty("NegativeEscrowDescription", "Not Applicable"));
         responsejson.Add(new JProperty("OverallBalance", 1390.06));
         responsejson.Add(new JProperty("OverallBalanceDate", DateTime.Today));
         responsejson.Add(new JProperty("OverallBalanceDescription", "$1,390.06 on 10/13/2021"));
         responsejson.Add(new JProperty("PayoffFee", 0));
         responsejson.Add(new JProperty("PayoffTargetDate", DateTime.Today));
         responsejson.Add(new JProperty("Penalty", 0.0));
         responsejson.Add(new JProperty("PenaltyDescription", null));
         responsejson.Add(new JProperty("PerDiemInterest", 1.6));
         responsejson.Add(new JProperty("Principal", 1248.65));
         responsejson.Add(new JProperty("SkipFutureLateFees", false));
         responsejson.Add(new JProperty("SuspendedPayments", 0.0));
         responsejson.Add(new JProperty("SuspendedPaymentsDescription", null));
         responsejson.Add(new JProperty("TotalPayoff", 1390.06));
         responsejson.Add(new JProperty("TotalPayoffDescription", "$1,390.06"));

         response.AppendLine("<code>" + responsejson.ToString().Replace("\r\n", "<br/>\r\n") + "</code>");

         response.AppendLine("</body></html>");
         return response.ToString();
      }


      Guid loanId = Guid.Empty;
      DateTime payoffDate = DateTime.MinValue;

      string loanIdx = request.QueryString["loan"];

      // A missing or malformed loan id ends in the same plain-text reply as an id that matches no
      // loan.
      if (!string.IsNullOrEmpty(loanIdx) && !Guid.TryParse(loanIdx, out loanId)) loanId = Guid.Empty;

      MoneylenderEntities3.Records.Loan loan = null;
      if (!Guid.Empty.Equals(loanId))
      {
         loan = this.portfolio.Read<Loan>(loanId);
      }

      if (loan == null) { return "Missing or invalid loan id."; }

      // Only loans in Open or Application status get a quote; every other status returns plain
      // text instead of JSON.
      if (loan.Closed != MoneylenderEntities3.LoanClosedStatuses.Open && loan.Closed != MoneylenderEntities3.LoanClosedStatuses.Application)
      {
         // Not an open loan.
         return "Loan is already closed.  Cannot generate a payoff quote on a closed loan.";
      }


      // Get the target payoff date, required parameter.
      var dateParam = request.QueryString["date"];
      // DateTime.TryParse reads the date using the host's current culture, so the same text can
      // mean different days on differently configured hosts.
      if (string.IsNullOrEmpty(dateParam) || !DateTime.TryParse(dateParam, out payoffDate))
      {
         return "No valid date specified.";
      }

      // Get optional parameters
      bool dayOfInterest = false;
      // TryParse sets the out value to false when the parameter is missing or not a boolean, so
      // only some casing of true turns these options on. A bad payofffee likewise becomes 0.
      bool.TryParse(request.QueryString["dayinterest"], out dayOfInterest);

      bool skipFutureLate = false;
      bool.TryParse(request.QueryString["skipfuturelate"], out skipFutureLate);

      double payoffFee = 0.0;
      double.TryParse(request.QueryString["payofffee"], out payoffFee);

      // Call calculation.
      QuotedPayoff calculation = MoneylenderEntities3.Calculator.CalculatorManager.GetLoanCalculator(this.portfolio, loan).CalculatePayoffQuote(payoffDate, dayOfInterest, skipFutureLate);

      // The fee is set on the quote after it is calculated, so the calculator call itself never
      // sees it.
      calculation.PayoffFee = payoffFee;

      LoanRecordSet contextReader = new LoanRecordSet(this.portfolio, loan);

      // Principal, interest and fee balances are replaced with the balance of the last transaction
      // on or before the payoff date in each account, taken in the order TransactionsForAccount
      // returns them. An account with no such transaction gives 0. Example: principal entries with
      // balances 1000 and 950 before the date and 900 after it give 950.
      var principalAmount = contextReader.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Principal).LastOrDefault(m => m.TransactionDate <= payoffDate);
      calculation.Principal = principalAmount == null ? 0 : principalAmount.AccountBalance;

      var interestAmount = contextReader.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Interest).LastOrDefault(m => m.TransactionDate <= payoffDate);
      calculation.Interest = interestAmount == null ? 0 : interestAmount.AccountBalance;

      var feesAmount = contextReader.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Fees).LastOrDefault(m => m.TransactionDate <= payoffDate);
      calculation.Fees = feesAmount == null ? 0 : feesAmount.AccountBalance;

      // Build response JSON
      var result = new JObject();
      // Every quote property is copied into the response one by one, so a property added to
      // QuotedPayoff does not appear in the JSON until it is added here.
      result.Add(new JProperty("ClosingFees", calculation.ClosingFees));
      result.Add(new JProperty("DailyInterest", calculation.DailyInterest));
      result.Add(new JProperty("DailyInterestDescription", calculation.DailyInterestDescription));
      result.Add(new JProperty("Fees", calculation.Fees));
      result.Add(new JProperty("Interest", calculation.Interest));
      result.Add(new JProperty("InterestOnDayOfClosing", calculation.InterestOnDayOfClosing));
      result.Add(new JProperty("ItemizedClosingFees", calculation.ItemizedClosingFees));
      result.Add(new JProperty("NegativeEscrowBalance", calculation.NegativeEscrowBalance));
      result.Add(new JProperty("NegativeEscrowDescription", calculation.NegativeEscrowDescription));
      result.Add(new JProperty("OverallBalance", calculation.OverallBalance));
      result.Add(new JProperty("OverallBalanceDate", calculation.OverallBalanceDate));
      result.Add(new JProperty("OverallBalanceDescription", calculation.OverallBalanceDescription));
      result.Add(new JProperty("PayoffFee", calculation.PayoffFee));
      result.Add(new JProperty("PayoffTargetDate", calculation.PayoffTargetDate));
      result.Add(new JProperty("Penalty", calculation.Penalty));
      result.Add(new JProperty("PenaltyDescription", calculation.PenaltyDescription));
      result.Add(new JProperty("PerDiemInterest", calculation.PerDiemInterest));
      result.Add(new JProperty("Principal", calculation.Principal));
      result.Add(new JProperty("SkipFutureLateFees", calculation.SkipFutureLateFees));
      result.Add(new JProperty("SuspendedPayments", calculation.SuspendedPayments));
      result.Add(new JProperty("SuspendedPaymentsDescription", calculation.SuspendedPaymentsDescription));
      result.Add(new JProperty("TotalPayoff", calculation.TotalPayoff));
      result.Add(new JProperty("TotalPayoffDescription", calculation.TotalPayoffDescription));

      return result.ToString();

   }

   private string HandleAttachment(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Get rid of the first element ("attachment"), we know it is there.
      segments.RemoveAt(0);

      //Determine which operation is requested.
      if (segments.Count > 0)
      {
         // Only upload and download are recognized, and each removes its own segment. Anything
         // else, including a bare /attachment, gets the help page.
         if (segments[0] == "upload") { return UploadAttachment(authenticatedUser, request, segments); }
         if (segments[0] == "download") { return DownloadAttachment(authenticatedUser, request, segments); }
      }

      // Unknown
      var response = new StringBuilder();
      response.AppendLine("<html><body>");
      response.AppendLine("<h1>Attached Files</h1>");
      response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
      response.AppendLine("<p>Moneylender can store files within the portfolio, associated with individual loans.  These files can be read from the LoanAttachment record type.  The attachment system in Moneylender creates a sequence of binary block records to house the attached file.  The API will manage the allocation of binary data into and out of the portfolio for you.  Files are submitted and retrieved as base64 encoded data.  When uploading a file, specify the attachment ID in the query string, and supply the base64 encoded data in the request body.  Optionally specify raw=true in the query string to supply the raw bytes in the body instead of a base64 encoded string.</p>");
      response.AppendLine("<p>To download/retrieve a file from the API, supply a valid attachment ID in the query string and the API will return the file as a base64 encoded string.</p>");
      response.AppendLine("<p><a href=\"/attachment/upload\">upload</a> - read and write records in the portfolio.</p>");
      response.AppendLine("<p><a href=\"/attachment/download\">download</a> - read and write records in the portfolio.</p>");
      response.AppendLine("</body></html>");
      return response.ToString();
   }

   private string UploadAttachment(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Remove the "upload" directory from the path in the segments variable list of paths.
      segments.RemoveAt(0);

      //Validate that the upload permission was supplied.
      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiUpload))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Upload File Attachment</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/attachment\">Attachment</a></p>");
         response.AppendLine("<p>Supply the attachment ID in the query string and post the binary data with base64 encoding in the body to set or replace the file contents of an attachment record.</p>");
         response.AppendLine("<code>Sample Request Query String:<br/>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=ddbe8804-af8c-4f3f-8a5e-cfab5ac764e3<br/><br/>Request Body:<br/>VGhpcyBpcyB3aGVyZSB5b3Ugd291bGQgdGFrZSB0aGUgcmF3IGJ5dGVzIG9mIHlvdXIgZmlsZSwgYmFzZTY0IGVuY29kZSB0aGVtLCBhbmQgaW5jbHVkZSB0aGF0IGRhdGEgaW4gdGhlIGJvZHkgb2YgeW91ciBwb3N0Lg==</code>");
         response.AppendLine("<p>Moneylender will decode the supplied information and then set or replace the binay data on the specified attachment with the data submitted in the request body.  The API will respond with a JSON success boolean, and message.</p>");
         response.AppendLine("<code>Sample Response:<br/>" + BuildResult(true, "Saved 206 bytes to attachment Loan Contract.pdf").Replace("\r\n", "<br/>\r\n") + "</code>");
         response.AppendLine("</body></html>");
         
         return response.ToString();
      }

      // Parse the attachment ID
      Guid attachmentId = Guid.Empty;
      // The attachment id must parse and match a stored attachment before the body is read.
      if (!Guid.TryParse(request.QueryString["id"], out attachmentId))
      {
         return BuildResult(false, "Query string does not contain a valid 'id' parameter.");
      }

      // Load the attachment record to ensure a valid attachment id was passed.
      var attachment = this.portfolio.Read<MoneylenderEntities3.Records.Attachment>(attachmentId);
      if (attachment == null)
      {
         return BuildResult(false, "No attachment record found that matches the id from the query string.");
      }

      string base64Data = null;

      // Pull the data in the request.
      using (StreamReader reader = new StreamReader(request.InputStream)) { base64Data = reader.ReadToEnd(); }

      byte[] bytesToSave = null;

      // The body is read as text and must be base64. A whitespace-only body, invalid base64, or
      // data that decodes to zero bytes each return a failure without writing anything.
      if (string.IsNullOrWhiteSpace(base64Data))
      {
         return BuildResult(false, "Request body does not contain any base64 encoded data.");
      }

      try
      {
         bytesToSave = Convert.FromBase64String(base64Data);
      }
      catch
      {
         return BuildResult(false, "Request body is not valid base64 encoded data.");
      }


      if (bytesToSave == null || bytesToSave.Length < 1)
      {
         return BuildResult(false, "Supplied file contents were blank.");
      }

      // The whole decoded file replaces the attachment's binary content in one call, addressed by
      // the attachment id, the attachment record kind and the BinaryBlock Data field name.
      this.portfolio.saveBinary(attachmentId, MoneylenderEntities3.RecordID.Attachment, nameof(MoneylenderEntities3.Records.BinaryBlock.Data), bytesToSave);

      return BuildResult(true, "Saved " + bytesToSave.Length.ToString() + " bytes to attachment " + attachment.FileName);


   }

   /// <summary>
   /// Returns the base64 content of an attachment's file data.
   /// </summary>
   private string DownloadAttachment(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      segments.RemoveAt(0);

      //Validate that the download permission was supplied.
      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiDownload))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Download File Attachment</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a> - <a href=\"/attachment\">Attachment</a></p>");
         response.AppendLine("<p>Moneylender can store files within the portfolio, associated with individual loans.  These files can be read from the LoanAttachment record type.  The attachment system in Moneylender creates a sequence of binary block records to house the attached file.  The API will manage the allocation of binary data into and out of the portfolio for you.  Files are submitted and retrieved as base64 encoded data.  When uploading a file, specify the attachment ID in the query string, and supply the base64 encoded data in the request body.  Optionally specify raw=true in the query string to supply the raw bytes in the body instead of a base64 encoded string.</p>");
         response.AppendLine("<p>To download/retrieve a file from the API, supply a valid attachment ID in the query string and the API will return the file as a base64 encoded string.  If there is a problem processing the request, the response will begin with \"Error:\" followed by a description of the problem.  This URL does not return JSON.</p>");
         response.AppendLine("<code>Sample Request:<br/>?<span style='color: blue;'>token</span>=aaaaaaaaaa&<span style='color: blue;'>id</span>=d60d9304-e4da-47a5-8bbe-beb58d2b611a</code>");
         response.AppendLine("</body></html>");
         return response.ToString();
      }

      // Parse the attachment ID
      Guid attachmentId = Guid.Empty;
      // Errors from this endpoint are plain text starting with Error:, while success returns the
      // bare base64 string, so callers tell the two apart by that prefix.
      if (!Guid.TryParse(request.QueryString["id"], out attachmentId))
      {
         return "Error: No recognized id value in the query string.";
      }

      // Load the attachment record to ensure a valid attachment id was passed.
      var attachment = this.portfolio.Read<MoneylenderEntities3.Records.Attachment>(attachmentId);
      if (attachment == null)
      {
         return "Error: The supplied id does not match a valid attachment.";
      }

      // Get the data.
      byte[] bytes = this.portfolio.readBinary(attachment.AttachmentID, MoneylenderEntities3.RecordID.Attachment, nameof(MoneylenderEntities3.Records.Attachment.Data));

      // An attachment record with no stored bytes counts as an error, so a successful response
      // always holds at least one byte of file data.
      if (bytes == null || bytes.Length < 1)
      {
         return "Error: The attachment does not have any binary data associated with it.";
      }

      return Convert.ToBase64String(bytes);


   }

   private string CalculatePayment(MoneylenderEntities3.Records.NetworkUser authenticatedUser, System.Net.HttpListenerRequest request, List<string> segments)
   {

      // Get rid of the first segment ("paymentCalculator");
      segments.RemoveAt(0);

      if (authenticatedUser == null || !authenticatedUser.Permissions.HasFlag(MoneylenderEntities3.UserPermissions.ApiExecute))
      {
         var response = new StringBuilder();
         response.AppendLine("<html><body>");
         response.AppendLine("<h1>Calculate an Amortized or Interest Only Payment</h1>");
         response.AppendLine("<p><a href=\"/\">Main Page</a></p>");
         response.AppendLine("<p>Supply a token with API Execute permissions in the query string, and the basic details of the loan in the request body to get the calculated amortized and interest-only payment amounts.</p>");

         response.AppendLine("<p>Example Request:</p>");
         response.AppendLine("<code>?<span style='color: blue;'>token</span>=aaaaaaaaaa</code><br/>");
         var req = new JObject();
         req.Add(new JProperty("Principal", 45000));
         req.Add(new JProperty("Rate", 9.56));
         req.Add(new JProperty("Payments", 60));
         req.Add(new JProperty("Schedule", "Monthly"));
         req.Add(new JProperty("Modifier", "Default"));
         response.AppendLine("<code>" + req.ToString().Replace("\r\n", "<br/>\r\n") + "</code>");

         response.AppendLine("<p>Principal is the amount of the loan.</p>");
         response.AppendLine("<p>Rate is the interest rate.</p>");
         response.AppendLine("<p>Payments is the number of payments on the loan.</p>");
         response.AppendLine("<p>Schedule has these choices: " + string.Join(", ", Enum.GetNames(typeof(Evlatia.Scheduling.ScheduleTypes))) + "</p>");
         response.AppendLine("<p>Modifier has these choices (can be omitted and \"Default\" will be used): " + string.Join(", ", Enum.GetNames(typeof(MoneylenderEntities3.DailyInterestModifier))) + "</p>");
         response.AppendLine("<p>The response will include the interest-only and amortized payment amounts.</p>");

         response.AppendLine("<p>Example Response:</p>");
         var responsejson = new JObject();
         responsejson.Add(new JProperty("AmortizedPayment", 946.4));
         responsejson.Add(new JProperty("InterestOnlyPayment", 358.5));
         response.AppendLine("<code>" + responsejson.ToString().Replace("\r\n", "<br/>\r\n") + "</code>");

         response.AppendLine("</body></html>");
         return response.ToString();
      }

      string json = "";
      using (StreamReader reader = new StreamReader(request.InputStream)) { json = reader.ReadToEnd(); }
      if (json == null) return "Data missing from request body.  Please post the required details to obtain payment calculations.";

      // Principal, Rate and Payments are read as numbers. Schedule is required and goes through
      // jsonToEnum, so either a name or a number works; Modifier is optional and defaults to
      // Default.
      JObject jsonData = JObject.Parse(json);
      double principal = jsonData.Value<double>("Principal");
      double rate = jsonData.Value<double>("Rate");
      int payments = jsonData.Value<int>("Payments");
      Evlatia.Scheduling.ScheduleTypes sched = (Evlatia.Scheduling.ScheduleTypes)jsonToEnum(jsonData.SelectToken("Schedule"), typeof(Evlatia.Scheduling.ScheduleTypes));
      var dMod = MoneylenderEntities3.DailyInterestModifier.Default;
      if (jsonData.SelectToken("Modifier") != null)
      {
         dMod = (MoneylenderEntities3.DailyInterestModifier) jsonToEnum(jsonData.SelectToken("Modifier"), typeof(MoneylenderEntities3.DailyInterestModifier));
      }

      // Both amounts use the portfolio's currency precision and interest modifier setting, so
      // results follow the same rounding as the portfolio's own calculations.
      double paymentFirstInterestOnly = MoneylenderEntities3.Calculator.CalculatorManager.GetPeriodInterestAmount(principal, rate, sched, dMod, this.portfolio.PortfolioSettings.CurrencyPrecision, this.portfolio.PortfolioSettings.InterestModifier);
      double paymentFirstAmortized = MoneylenderEntities3.Calculator.CalculatorManager.GetAmortizedPaymentAmount(principal, rate, sched, payments, dMod, this.portfolio.PortfolioSettings.CurrencyPrecision, this.portfolio.PortfolioSettings.InterestModifier);

      var response2 = new JObject();
      response2.Add(new JProperty("AmortizedPayment", paymentFirstAmortized));
      response2.Add(new JProperty("InterestOnlyPayment", paymentFirstInterestOnly));
      return response2.ToString();

   }

   /// <summary>
   /// Shared JSON shape of success flag and message used by the upload endpoint, both in real
   /// replies and in the sample shown on its usage page.
   /// </summary>
   private string BuildResult(bool success, string message)
   {
      var response = new JObject();
      response.Add(new JProperty("success", success));
      response.Add(new JProperty("message", message));
      return response.ToString();
   }

}
