using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Aspose.Cells;
using Aspose.Cells.Utility;
using Pritanex.AI.Extensions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.IO;
using Pritanex.AI;
using System.Reflection;
namespace Pritanex.AI
{
    /// <summary>
    /// Pritanex.AI class, inside the Pritanex.AI package.
    /// Holds key and url for api connection.
    /// </summary>
    public class PritanexAI
    {
        /// <summary>
        /// public constructor 
        /// </summary>
        /// <param name="aPIKey">The API Key</param>
        /// <param name="aPIUrl">The API Url</param>
        public PritanexAI(string aPIKey, string aPIUrl)
        {
            // This constructor sets IsFullUrl to false. The request methods in this class post to
            // APIFullUrl, so the URL is stored there as well as in APIUrl.
            APIKey = aPIKey;
            APIUrl = aPIUrl;
            APIFullUrl = aPIUrl;
            IsFullUrl = false;
            try
            {
                // Any exception from licensing is caught and ignored, so a missing or rejected
                // licence file never stops construction. The file name is resolved relative to the
                // process working directory.
                License license = new License();
                license.SetLicense("Aspose.Total.lic");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// public constructor 
        /// </summary>
        /// <param name="aPIKey">The API Key</param>
        /// <param name="isFullUrl">Use Full URl</param>
        /// <param name="aPIFullUrl">The API Full URL</param>
        public PritanexAI(string aPIKey,bool isFullUrl, string aPIFullUrl)
        {
            // The second constructor is the one that fills APIFullUrl, which every request method
            // in this class uses as the POST target.
            APIKey = aPIKey;
            APIFullUrl = aPIFullUrl;
            IsFullUrl = isFullUrl;
            try
            {
                License license = new License();
                license.SetLicense("Aspose.Total.lic");
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Gets or sets an API Key
        /// </summary>
        public string APIKey { get; set; }


        /// <summary>
        ///  Gets or sets the Base API URL
        /// </summary>
        public string APIUrl { get; set; }

        /// <summary>
        /// Gets or sets the IsFullUrl flag
        /// </summary>
        public bool IsFullUrl { get; set; }
        /// <summary>
        /// Gets or sets the API Full Url
        /// </summary>
        public string APIFullUrl { get; set; }

        /// <summary>
        /// Create a Workbook with or without a password
        /// </summary>
        /// <param name="stream">The workbook Stream</param>
        /// <param name="password">The password</param>
        /// <returns>The loaded workbook, or null if it could not be loaded</returns>
        public async Task<Workbook?> CreateAWorkbook(Stream stream,string? password = null)
        {
            Workbook workbook;
            try
            {
                // Only null selects the plain load. An empty string still goes through LoadOptions
                // and is passed on as a password.
                if (password != null)
                {
                    workbook = new Workbook(stream, new LoadOptions() { Password = password });
                }
                else
                {
                    workbook = new Workbook(stream);
                }
                // Any load failure, such as a wrong password or an unreadable format, is caught.
                // The method then returns null instead of throwing, and every caller in this class
                // silently skips its work on null.
                return workbook;
            }
            catch (Exception ex)
            {

            }
            return null;
        }
        /// <summary>
        /// Saves the workbook to the specified format and path.
        /// </summary>
        /// <param name="appName">The application name.</param>
        /// <param name="folderName">The folder name.</param>
        /// <param name="fileName">The file name (without extension).</param>
        /// <param name="workbook">The workbook instance to save.</param>
        /// <param name="format">The file format (e.g., "pdf", "csv", "md").</param>
        /// <param name="SaveFileOptions">Optional save file options.</param>
        public async Task SaveWorkBook(string appName, string folderName, string fileName, Workbook workbook, string format, Dictionary<string, string>? SaveFileOptions = null)
        {
            // Files are written beneath the folder that holds this assembly, not beneath the
            // working directory. For example, appName "App", folderName "Out", fileName "r" and
            // format "pdf" give <assemblyDir>/App/Out/r.pdf.
            var WorkbookSavePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (SaveFileOptions == null)
            {
                // An absent options map is replaced by an empty one, so Convert always receives a
                // non-null dictionary.
                SaveFileOptions = new Dictionary<string, string>();
            }
            // The extension comes straight from the format string, so the format must be usable
            // both as a Convert format and as a file suffix.
            var fileLocation = fileName + "." + format;
            var appDataPath = Path.Combine(WorkbookSavePath, appName, folderName);
            // Ensure the directory exists
            Directory.CreateDirectory(appDataPath);
            // The converted stream is rewound before copying so the whole output is written no
            // matter where Convert left its position.
            using Stream stream = workbook.Convert(format, SaveFileOptions);
            // File.Create overwrites an existing file of the same name.
            using (FileStream fileStream = File.Create(Path.Combine(appDataPath, fileLocation)))
            {
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
            }
        }

        // Function to extract content from the agent response string
        private string ExtractContentFromAgentResponse(string responseString)
        {
            // Parse the outer JSON string
            using JsonDocument doc = JsonDocument.Parse(responseString);

            // Access the "choices" array
            JsonElement root = doc.RootElement;
            // This returns null when there is no "choices" array or when it is empty. Callers pass
            // that null straight to the writer or back to their own caller.
            if (root.TryGetProperty("choices", out JsonElement choicesArray) && choicesArray.GetArrayLength() > 0)
            {
                // Access the first choice
                JsonElement firstChoice = choicesArray[0];

                // Access the "message" object and then the "content" field
                JsonElement message = firstChoice.GetProperty("message");
                // GetProperty throws if "message" or "content" is absent. Only the first choice is
                // ever read.
                JsonElement content = message.GetProperty("content");

                // When content is JSON null, as it can be when the service answers with tool
                // calls, this returns null.
                return content.GetString();
            }

            return null;
        }

        /// <summary>
        /// This reads the result of a forced "generate_json" tool call. It returns null unless the
        /// first choice finished with "tool_calls" and its first tool call is generate_json with a
        /// "value" argument.
        /// </summary>
        private string ExtractJsonContentFromAgentResponse(string responseString)
        {
            // Parse the outer JSON string
            using JsonDocument doc = JsonDocument.Parse(responseString);

            // Access the "choices" array
            JsonElement root = doc.RootElement;
            if (root.TryGetProperty("choices", out JsonElement choicesArray) && choicesArray.GetArrayLength() > 0)
            {
                // Access the first choice
                JsonElement firstChoice = choicesArray[0];

                // Access the "finish_reason" for the first choice
                if (firstChoice.TryGetProperty("finish_reason", out JsonElement finishReason) && finishReason.GetString() == "tool_calls")
                {
                    // Access the "message" object
                    if (firstChoice.TryGetProperty("message", out JsonElement message) &&
                        message.TryGetProperty("tool_calls", out JsonElement toolCalls) &&
                        toolCalls.GetArrayLength() > 0)
                    {
                        // Access the first tool call
                        JsonElement firstToolCall = toolCalls[0];

                        // Access the "function" object
                        if (firstToolCall.TryGetProperty("function", out JsonElement function) &&
                            function.TryGetProperty("name", out JsonElement name) && name.GetString() == "generate_json" &&
                            function.TryGetProperty("arguments", out JsonElement arguments))
                        {
                            // Parse the arguments string as JSON
                            using JsonDocument argumentsDoc = JsonDocument.Parse(arguments.GetString());
                            // The "arguments" field is itself a JSON string, so it is parsed a
                            // second time to reach "value". For example, "{\"value\":\"[...]\"}"
                            // yields "[...]".
                            if (argumentsDoc.RootElement.TryGetProperty("value", out JsonElement valueElement))
                            {
                                // Extract the "value" field
                                return valueElement.GetString();
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if the first choice in the provided JSON string has a finish_reason of "length".
        /// </summary>
        /// <param name="jsonString">The JSON string representing the response.</param>
        /// <returns>True if the finish_reason is "length", otherwise false.</returns>
        public static bool IsFinishReasonLength(string jsonString)
        {
            // Only a JsonException is caught and reported to the console. A missing or empty
            // "choices" array or a missing finish_reason returns false, which callers treat as a
            // complete answer.
            try
            {
                using JsonDocument doc = JsonDocument.Parse(jsonString);
                var root = doc.RootElement;

                if (root.TryGetProperty("choices", out JsonElement choices) && choices.GetArrayLength() > 0)
                {
                    var firstChoice = choices[0];
                    if (firstChoice.TryGetProperty("finish_reason", out JsonElement finishReason))
                    {
                        // The comparison ignores case, so "length" and "LENGTH" both count as a
                        // cut-off answer.
                        return string.Equals(finishReason.GetString(), "length", StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch (JsonException ex)
            {
                Console.WriteLine("Invalid JSON format: " + ex.Message);
            }

            return false;
        }
        /// <summary>
        /// Truncates the workbook to contain at most the specified number of rows and columns in each worksheet.
        /// </summary>
        /// <param name="workbook">Reference to the workbook to be truncated.</param>
        /// <param name="maxRows">Maximum number of rows allowed per worksheet.</param>
        /// <param name="maxCols">Maximum number of columns allowed per worksheet.</param>
        /// <exception cref="ArgumentNullException">Thrown if the workbook is null.</exception>
        public static void TruncateWorkbook(ref Workbook workbook, int maxRows, int maxCols)
        {
            // The workbook is changed in place. The ref parameter is never reassigned, so the
            // caller keeps the same instance.
            if (workbook == null)
            {
                throw new ArgumentNullException(nameof(workbook), "Workbook instance cannot be null.");
            }

            foreach (Worksheet worksheet in workbook.Worksheets)
            {
                // Limits apply to each worksheet separately. Every sheet keeps at most maxRows by
                // maxCols cells of its display range.
                Cells cells = worksheet.Cells;

                // Truncate rows
                // An empty worksheet has no display range, and nothing to cut.
                int totalRows = cells.MaxDisplayRange?.RowCount ?? 0;
                // Rows are zero-based, so deletion starts at index maxRows, the first row past the
                // limit. For example, 25 rows with maxRows 10 deletes 15 rows from index 10,
                // leaving indices 0 to 9.
                if (totalRows > maxRows)
                {
                    int rowsToDelete = totalRows - maxRows;
                    // The final true argument asks Aspose to update references affected by the
                    // shift.
                    cells.DeleteRows(maxRows, rowsToDelete, true);
                }

                // Truncate columns
                int totalCols = cells.MaxDisplayRange?.ColumnCount ?? 0;
                if (totalCols > maxCols)
                {
                    // For example, 14 columns with maxCols 10 deletes 4 columns starting at index
                    // 10.
                    int colsToDelete = totalCols - maxCols;
                    cells.DeleteColumns(maxCols, colsToDelete, true);
                }
            }
            // Formulas are recalculated after deleting cells so the values exported to CSV reflect
            // the remaining cells.
            workbook.CalculateFormula();

        }
        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="writer">return writer</param>
        /// <param name="password">The file password</param>
        public async Task SpreadsheetSummary(string filePath, TextWriter writer, string? password = null)
        {
            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // When the file cannot be loaded, nothing is written to the writer and no request is
            // sent.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                // Only the CSV text is sent. Formatting, and any content the CSV export drops,
                // never reaches the service.
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                // The memory stream is rewound after saving, because the reader would otherwise
                // start at the end and read nothing.
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                // The model name is the configured enum value lowercased, so the enum member names
                // must match the service's model identifiers.
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = "You must analyse the csv content then provide a summary in plain text" + contents}
                    }
                }), Encoding.UTF8, "application/json");

                // The HTTP status is not checked. An error body has no "choices", so the length
                // check returns false and the extracted text is null.
                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // Only a cut-off answer (finish_reason "length") triggers the smaller retry. Every
                // other outcome goes straight to extraction.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    var extracted_response = ExtractContentFromAgentResponse(response_plaintext);
                    // Writing a null string to a TextWriter writes nothing, so a failed extraction
                    // leaves the writer empty.
                    await writer.WriteAsync(extracted_response);
                    await writer.FlushAsync();
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    // The same CSV export is repeated on the truncated workbook to build the
                    // smaller prompt.
                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = "You must analyse the csv content then provide a summary in plain text" + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    var extracted_response_inner = ExtractContentFromAgentResponse(response_plaintext_inner);
                    await writer.WriteAsync(extracted_response_inner);
                    await writer.FlushAsync();
                }
            }//End if statement

        }//End function

        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="password">The file password</param>
        /// <returns>The AI response text</returns>
        public async Task<string> SpreadsheetSummary(string filePath, string? password = null)
        {

            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // This returns null when the file cannot be loaded.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = "You must analyse the csv content then provide a summary in plain text" + contents}
                    }
                }), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // This has the same single-retry rule as the writer overload, but the text is
                // returned instead of written.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    return ExtractContentFromAgentResponse(response_plaintext);
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = "You must analyse the csv content then provide a summary in plain text" + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    // This can return null when the retry response carries no "choices".
                    return ExtractContentFromAgentResponse(response_plaintext_inner);
                }


            }//End if statement
            return null;
        }//End function

        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information along with a user specifies question into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="question">The user question</param>
        /// <param name="password">The file password</param>
        /// <returns>The AI response text</returns>
        public async Task<string> SpreadsheetQuestion(string filePath, string question, string? password = null)
        {

            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // The question is embedded in the prompt as plain text, without escaping, beyond the
            // JSON serialisation of the message.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Answer this question using the following CSV content: " + question + ". The CSV content is: " + contents}
                    }
                }), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // Only finish_reason "length" leads to the truncated resend.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    return ExtractContentFromAgentResponse(response_plaintext);
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Answer this question using the following CSV content: " + question + ". The CSV content is: " + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    return ExtractContentFromAgentResponse(response_plaintext_inner);
                }


            }//End if statement
            // This returns null when the workbook could not be loaded.
            return null;
        }//End function

        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="question">the user question</param>
        /// <param name="writer">return writer</param>
        /// <param name="password">The file password</param>
        public async Task SpreadsheetQuestion(string filePath, string question, TextWriter writer, string? password = null)
        {
            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // When loading fails, the writer receives nothing.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Answer this question using the following CSV content: " + question + ". The CSV content is: " + contents}
                    }
                }), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // Only a cut-off answer causes the resend. Other responses are extracted and
                // written as they are.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    var extracted_response = ExtractContentFromAgentResponse(response_plaintext);
                    await writer.WriteAsync(extracted_response);
                    await writer.FlushAsync();
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Answer this question using the following CSV content: " + question + ". The CSV content is: " + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    var extracted_response_inner = ExtractContentFromAgentResponse(response_plaintext_inner);
                    await writer.WriteAsync(extracted_response_inner);
                    await writer.FlushAsync();
                }


            }//End if statement
        }//End function

        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information along with a user specifies question into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="question">The user question</param>
        /// <param name="password">The file password</param>
        /// <returns>The AI response text</returns>
        public async Task<string> GetExcelFormula(string filePath, string question, string? password = null)
        {

            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // This returns null when the workbook could not be loaded.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Get Excel formula for this question: " + question + ". The CSV content is: " + contents}
                    }
                }), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // A complete first answer is returned as it is. A cut-off one leads to a single
                // resend with truncated data.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    return ExtractContentFromAgentResponse(response_plaintext);
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Get Excel formula for this question: " + question + ". The CSV content is: " + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    return ExtractContentFromAgentResponse(response_plaintext_inner);
                }


            }//End if statement
            return null;
        }//End function

        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information into AI Agent,and Returns its response
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="question">The user Question</param>
        /// <param name="writer">return writer</param>
        /// <param name="password">The file password</param>
        public async Task GetExcelFormula(string filePath, string question, TextWriter writer, string? password = null)
        {
            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // When loading fails, nothing is written.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Get Excel formula for this question: " + question + ". The CSV content is: " + contents}
                    }
                }), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                // Only finish_reason "length" switches to the truncated resend.
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    var extracted_response = ExtractContentFromAgentResponse(response_plaintext);
                    await writer.WriteAsync(extracted_response);
                    await writer.FlushAsync();
                }
                else
                {
                    //Truncate the file down
                    PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    workbook.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = "You are an Excel specialist. You must analyse the csv file and give the answer related to excel." },
                        new { role ="user",content = @"Get Excel formula for this question: " + question + ". The CSV content is: " + contents_inner}
                    }
                    }), Encoding.UTF8, "application/json");

                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    var extracted_response_inner = ExtractContentFromAgentResponse(response_plaintext_inner);
                    await writer.WriteAsync(extracted_response_inner);
                    await writer.FlushAsync();
                }


            }//End if statement
        }//End function


        /// <summary>
        /// Takes in a CSV file path which needs to be analyzed,POSTs this information along with the user request into our Agent,
        /// Attempts to perform the requested actions,then save the completed speadsheet to the output file specified by the user
        /// </summary>
        /// <param name="filePath">Csv file path string.</param>
        /// <param name="outputFilePath">Excel file path to save modified workbook.</param>
        /// <param name="request">The user request.</param>
        /// <param name="password">The file password</param>
        public async Task BuildSpreadsheet(string filePath, string outputFilePath, string request, string? password = null)
        {
            // Open file as a stream.
            using Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //Create a workbook
            Workbook workbook = await CreateAWorkbook(stream, password);
            // When the input cannot be loaded, no output file is created.
            if (workbook != null)
            {
                //Save the workbook as CSV
                var memStream = new MemoryStream();
                TxtSaveOptions options = new TxtSaveOptions(SaveFormat.Csv);
                workbook.Save(memStream, options);
                memStream.Position = 0;
                string contents = new StreamReader(memStream, Encoding.UTF8).ReadToEnd();
                //Create post request to AI
                var summaryURL = this.APIFullUrl;
                var key = this.APIKey;
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
                
                // Enhanced system prompt to guide the AI
                var systemPrompt = @"You are an Excel editing assistant. Parse user requests and call the appropriate functions to fulfill them.
                    IMPORTANT GUIDELINES:
                    1. For formulas and calculations - use 'set_formula' function, NOT insert_columns or insert_rows
                    2. For adding data to cells - use 'set_cell_value' function
                    3. For styling (bold, colors, alignment) - use 'set_cell_style' function
                    4. Analyze the existing data structure before planning operations
                    5. When calculating averages or totals, look at the data layout and use appropriate Excel formulas

                    EXAMPLES:
                    - ""Add formulas to calculate average"" → Use set_formula with =AVERAGE(range)
                    - ""Calculate total for each row"" → Use set_formula with =SUM(range)
                    - ""Make headers bold"" → Use set_cell_style with bold=true
                    - ""Add a new column"" → Use insert_columns only when literally inserting blank columns

                    Always prefer formulas over manual calculations.";
                
                // Passing Constants.ExcelTools lets the service answer with tool calls. The mapper
                // below turns those calls into workbook operations.
                StringContent content = new StringContent(JsonSerializer.Serialize(new
                {
                    model = Configuration.Model.ToString().ToLower(),
                    messages = new[]
                    {
                        new { role = "system", content = systemPrompt },
                        new { role ="user",content = @"User request: " + request + ". The CSV content is: " + contents}
                    },
                    tools = Constants.ExcelTools
                }), Encoding.UTF8, "application/json");

                // The raw response body, not extracted text, is handed to the operation mapper.
                var response = await httpClient.PostAsync(summaryURL, content);
                //add plain summary in text
                var response_plaintext = await response.Content.ReadAsStringAsync();
                if (!PritanexAI.IsFinishReasonLength(response_plaintext))
                {
                    // Operations are planned from the full response and applied to the workbook
                    // that was sent as CSV, so cell addresses refer to that same data.
                    var functionCallOperationMapper =new Pritanex.AI.FunctionCallOperationMapper();
                    var operations = await functionCallOperationMapper.PlanOperationsAsync(response_plaintext);
                    var excelOperationExecutor = new Pritanex.AI.ExcelOperationExecutor();
                    excelOperationExecutor.ApplyOperations(workbook, operations);
                    // The output format follows from the extension of outputFilePath.
                    workbook.Save(outputFilePath);
                }
                else
                {
                    //Truncate a copy of the file down, so the edits still apply to the whole sheet
                    var truncated = new Workbook();
                    truncated.Copy(workbook);
                    PritanexAI.TruncateWorkbook(ref truncated, 10, 10);

                    var memStream_inner = new MemoryStream();
                    TxtSaveOptions options_inner = new TxtSaveOptions(SaveFormat.Csv);
                    truncated.Save(memStream_inner, options_inner);
                    memStream_inner.Position = 0;
                    var contents_inner = new StreamReader(memStream_inner, Encoding.UTF8).ReadToEnd();

                    var summaryURL_inner = this.APIFullUrl;
                    var key_inner = this.APIKey;
                    var httpClient_inner = new HttpClient();
                    httpClient_inner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key_inner);
                    // The retry reuses the same system prompt and tool list, with only the CSV
                    // excerpt shortened.
                    StringContent content_inner = new StringContent(JsonSerializer.Serialize(new
                    {
                        model = Configuration.Model.ToString().ToLower(),
                        messages = new[]
                        {
                        new { role = "system", content = systemPrompt },
                        new { role ="user",content = @"User request: " + request + ". The CSV content is: " + contents_inner}
                    },
                        tools = Constants.ExcelTools
                    }), Encoding.UTF8, "application/json");

                    // The retry response is not checked for finish_reason again before its
                    // operations are planned.
                    var response_inner = await httpClient_inner.PostAsync(summaryURL_inner, content_inner);
                    //add plain summary in text
                    var response_plaintext_inner = await response_inner.Content.ReadAsStringAsync();
                    var functionCallOperationMapper = new Pritanex.AI.FunctionCallOperationMapper();
                    var operations = await functionCallOperationMapper.PlanOperationsAsync(response_plaintext_inner);
                    var excelOperationExecutor = new Pritanex.AI.ExcelOperationExecutor();
                    excelOperationExecutor.ApplyOperations(workbook, operations);
                    // The saved file is the whole workbook with the planned edits applied.
                    workbook.Save(outputFilePath);
                }
            }//End if statement
        }//End function

        /// <summary>
        /// Copies the given workbook into a new workbook and saves it to the specified file path.
        /// </summary>
        /// <param name="filePath">The path to save the new workbook to.</param>
        /// <param name="workbook">The workbook to copy.</param>
        /// <returns>The new workbook, or null if it could not be created</returns>
        public async Task<Workbook?> CreateAWorkbook( string filePath,Workbook workbook)
        {
            try
            {
                // The copy is saved before it is returned. Any failure in copying or saving is
                // caught, and null is returned.
                var newWorkbook = new Aspose.Cells.Workbook();
                newWorkbook.Copy(workbook);
                // The format follows from the extension of filePath.
                await newWorkbook.SaveAsync(filePath);
                return newWorkbook;

            }
            catch (Exception ex)
            {

            }
            return null;

        }




        /// <summary>
        /// POSTs the user request to our Agent to generate worksheet data as JSON,
        /// then imports it into a new workbook and saves it to the output file specified by the user
        /// </summary>
        /// <param name="outputFilePath">Excel file path to save modified workbook.</param>
        /// <param name="request">The user request.</param>
        /// <param name="password">The file password</param>
        public async Task BuildSpreadsheet(string outputFilePath, string request, string? password = null)
        {
            // A fresh workbook always has at least one worksheet, which is the target of the
            // import below. The password argument is not used in this method.
            Workbook workbook = new Workbook();
            //Create post request to AI

            var generateURL = this.APIFullUrl;
            var key = this.APIKey;
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
            // No CSV is sent here. The request text alone drives generation.
            StringContent content = new StringContent(JsonSerializer.Serialize(new
            {
                model = "recommended",
                messages = new[]
                {
                    new { role = "system", content = "You are an Excel specialist. You must analyse the request and give the answer related to excel." },
                    new { role ="user",content = @"Generate Excel worksheet in Json format with the requirement: " + request}
                }
                ,
                tools = new[]
                {
                            new
                            {
                                // This declares the single generate_json tool, whose "value"
                                // string argument is what ExtractJsonContentFromAgentResponse
                                // reads back.
                                type = "function",
                                function = new
                                {
                                    name = "generate_json",
                                    description = "Generate Json",
                                    parameters = new
                                    {
                                        type = "object",
                                        properties = new
                                        {
                                            value = new
                                            {
                                                type = "string",
                                                description = "The JSON data to be generated"
                                            }
                                        },
                                        required = new[] { "value" }
                                    }
                                }
                            }
                }
            }), Encoding.UTF8, "application/json");

            // The HTTP status is not checked. A failed call yields a body without a matching tool
            // call.
            var response = await httpClient.PostAsync(generateURL, content);
            var response_json = await response.Content.ReadAsStringAsync();

            // This is null unless the service called generate_json with a "value" argument; the
            // service's answer then says why, and nothing is imported or saved.
            var json_response = ExtractJsonContentFromAgentResponse(response_json)
                ?? throw new InvalidOperationException("The service gave no generate_json tool call: " + response_json);
            //Creat excel file using provided json
            Worksheet worksheet = workbook.Worksheets[0];
            // Top-level arrays are laid out as tables, and no title row is written above the
            // imported data.
            JsonLayoutOptions jsonLayoutOptions = new JsonLayoutOptions();
            jsonLayoutOptions.ArrayAsTable = true;
            jsonLayoutOptions.IgnoreTitle = true;
            // The import starts at cell A1, row 0 and column 0, of the first sheet.
            JsonUtility.ImportData(json_response, worksheet.Cells, 0, 0, jsonLayoutOptions);
            // The output format follows from the extension of outputFilePath.
            workbook.Save(outputFilePath);
        }//End function
    }
}
