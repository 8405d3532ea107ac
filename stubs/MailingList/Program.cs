// Stands in for the mailing-list service: POST /api/v2/groups/{group}/subscribers {"email": ...} stores the address.
// Usage: MailingList PORT [FILE]; the file (or env MAILING_LIST_FILE) gets one address a line; each address is also printed.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

var file = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("MAILING_LIST_FILE");
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
listener.Start();
Console.WriteLine("Mailing list listening on http://127.0.0.1:" + args[0] + "/");
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var route = Regex.Match(request.Url.AbsolutePath, "^/api/v2/groups/([^/]+)/subscribers/?$");
    int status = 404;
    string email = null, answer = "{\"error\":\"not found\"}";
    if (route.Success && request.HttpMethod != "POST") (status, answer) = (405, "{\"error\":\"method not allowed\"}");
    else if (route.Success)
    {
        try
        {
            using var json = JsonDocument.Parse(new StreamReader(request.InputStream).ReadToEnd());
            if (json.RootElement.ValueKind == JsonValueKind.Object && json.RootElement.TryGetProperty("email", out var value) && value.ValueKind == JsonValueKind.String)
                email = value.GetString().Trim();
        }
        catch (JsonException) { }
        if (string.IsNullOrEmpty(email)) (status, answer) = (400, "{\"error\":\"email is required\"}");
        else
        {
            var group = Uri.UnescapeDataString(route.Groups[1].Value);
            Console.WriteLine("Subscribed " + email + " to group " + group);
            if (!string.IsNullOrEmpty(file)) File.AppendAllText(file, email + Environment.NewLine);
            (status, answer) = (200, JsonSerializer.Serialize(new { email, group }));
        }
    }
    var bytes = Encoding.UTF8.GetBytes(answer);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
