// Stand-in for the XNS test server: the HTTP API that the test plan library and the app call on port 8083.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TestServer
{
    /// <summary>
    /// Builds the stand-in XNS test server. Version, users, stations, devices, peripherals, device types and test
    /// plans are read from the JSON files in <c>data/</c> beside the assembly; posted results are kept in memory for
    /// the life of the process and answered back as combined measurements and labels.
    /// </summary>
    public static class XNSServer
    {
        private static readonly JsonSerializerOptions ReadOptions = new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Builds the application with every endpoint mapped; the caller runs or starts it (<c>--urls</c> sets the address).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            string dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
            JsonNode Load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, file)))!;
            JsonNode version = Load("version.json");
            JsonArray users = Load("users.json").AsArray();
            JsonArray stations = Load("stations.json").AsArray();
            JsonArray devices = Load("devices.json").AsArray();
            JsonArray peripherals = Load("peripherals.json").AsArray();
            JsonArray deviceTypes = Load("device-types.json").AsArray();
            JsonArray plans = Load("test-plans.json").AsArray();
            var store = new ResultsStore(plans, stations, devices);

            app.MapGet("/", () => Results.Content(
                "<html><body><h1>XNS test server</h1><ul>" + string.Concat(plans.Select(plan => $"<li>{Text(plan?["name"])}</li>")) + "</ul></body></html>",
                "text/html"));
            app.MapGet("/api/system/version", () => Results.Json(version));
            app.MapGet("/integration/testplans", () => Results.Json(new JsonArray(plans.Select(plan => (JsonNode?)ToRecord(plan!)).ToArray())));
            app.MapGet("/api/test-plans", (string? uuid) => Message(new JsonArray(plans
                .Where(plan => string.Equals(Text(plan?["uuid"]), uuid, StringComparison.OrdinalIgnoreCase))
                .Select(plan => plan!.DeepClone()).ToArray())));
            app.MapGet("/api/stations", () => Message(stations));
            app.MapGet("/api/devices", () => Message(devices));
            app.MapGet("/api/peripherals", () => Message(peripherals));
            app.MapGet("/api/device-types", () => Results.Json(deviceTypes));

            app.MapPost("/api/auth/login", async (HttpRequest request) =>
            {
                JsonObject? credentials = await ReadBodyAsync(request) as JsonObject;
                bool known = users.Any(user => user?["username"]?.ToString() == credentials?["username"]?.ToString()
                    && user?["password"]?.ToString() == credentials?["password"]?.ToString());
                // The client reads any string value as a granted token and a null value as a refusal.
                return known
                    ? Results.Json(new JsonObject { ["token"] = Guid.NewGuid().ToString("N") })
                    : Results.Json(new JsonObject { ["token"] = null }, statusCode: StatusCodes.Status401Unauthorized);
            });
            app.MapPost("/device/heartbeat", async (HttpRequest request) =>
            {
                return await ReadBodyAsync(request) is JsonObject ? Results.Json(new JsonObject()) : Results.BadRequest();
            });
            app.MapPost("/device/results", async (HttpRequest request) =>
            {
                PostedResult? body;
                try
                {
                    body = (await ReadBodyAsync(request) as JsonObject)?.Deserialize<PostedResult>(ReadOptions);
                }
                catch (JsonException)
                {
                    body = null;
                }
                string? error = body is null ? "The body is not a results object." : store.Add(body);
                return error is null ? Results.Json(new JsonObject()) : Results.BadRequest(new JsonObject { ["error"] = error });
            });
            app.MapGet("/integration/results/combined-measurements", (string? dutSn) =>
            {
                JsonObject? combined = store.GetCombined(dutSn ?? "");
                return combined is null ? Results.BadRequest(new JsonObject { ["error"] = $"No results for DUT {dutSn}." }) : Results.Json(combined);
            });

            // Makes one label of a stored DUT; the label must be one of the labels of the test plan.
            (byte[]? Document, IResult? Error) MakeLabel(string? planId, string? labelId, string serialNumber)
            {
                JsonNode? plan = plans.FirstOrDefault(plan => Text(plan?["id"]) == planId);
                JsonNode? label = plan?["labels"]?.AsArray().FirstOrDefault(label => Text(label?["id"]) == labelId);
                if (plan is null || label is null)
                {
                    return (null, Results.NotFound(new JsonObject { ["error"] = $"Test plan {planId} has no label {labelId}." }));
                }
                JsonObject? combined = store.GetCombined(serialNumber);
                if (combined is null)
                {
                    return (null, Results.BadRequest(new JsonObject { ["error"] = $"No results for DUT {serialNumber}." }));
                }
                return (LabelDocument.Create(LabelLines(Text(label["name"]) ?? "", serialNumber, plan, combined)), null);
            }

            app.MapGet("/api/labels/print-label", (HttpRequest request) =>
            {
                string serialNumber = request.Query["serialNum"].ToString();
                string? planId = request.Query["testPlanId"];
                var message = new JsonObject();
                foreach ((string query, string url, string binary) in new[]
                {
                    ("labelId", "url", "binary"),
                    ("exportedLabelId", "exportedUrl", "exportedBinary"),
                    ("secondExportedLabelId", "secondExportedUrl", "secondExportedBinary"),
                })
                {
                    string? labelId = request.Query[query];
                    (byte[]? document, IResult? error) = labelId is null ? (null, null) : MakeLabel(planId, labelId, serialNumber);
                    if (error is not null)
                    {
                        return error;
                    }
                    message[url] = document is null ? null : $"{request.Scheme}://{request.Host}/labels/{planId}/{labelId}/{Uri.EscapeDataString(serialNumber)}.pdf";
                    message[binary] = document is null ? null : new JsonArray(document.Select(value => (JsonNode?)value).ToArray());
                }
                return Results.Json(new JsonObject { ["message"] = message });
            });
            app.MapGet("/labels/{planId}/{labelId}/{serialNumber}.pdf", (string planId, string labelId, string serialNumber) =>
            {
                (byte[]? document, IResult? error) = MakeLabel(planId, labelId, serialNumber);
                return error ?? Results.File(document!, "application/pdf");
            });
            return app;
        }

        private static IResult Message(JsonNode list)
        {
            return Results.Json(new JsonObject { ["message"] = list.DeepClone() });
        }

        // Reads the whole body as a stream (the client sends chunked bodies without a length); null when it is not JSON.
        private static async Task<JsonNode?> ReadBodyAsync(HttpRequest request)
        {
            try
            {
                return await JsonNode.ParseAsync(request.Body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string? Text(JsonNode? node)
        {
            return ResultsStore.Text(node);
        }

        /// <summary>
        /// The list entry of a test plan (<c>integration/testplans</c>): its header, its blocks with their custom
        /// fields (flat objects with <c>isMandatory</c> last, as the client's reader needs) and its labels.
        /// </summary>
        private static JsonObject ToRecord(JsonNode plan)
        {
            JsonArray wizardFields = plan["wizardData"]?["customFields"]?.AsArray() ?? [];
            JsonObject record = Pick(plan, "uuid", "name", "description", "cableCoreSize", "importDate", "createdAt", "updatedAt");
            record["testBlocks"] = new JsonArray((plan["testBlocks"]?.AsArray() ?? []).Select(block =>
            {
                JsonObject blockRecord = Pick(block!, "type", "name", "description", "uuid", "version", "createdAt", "updatedAt");
                JsonArray fields = block!["specification"]?["fields"]?.AsArray() ?? [];
                blockRecord["customFields"] = new JsonArray(fields.Select((field, index) => (JsonNode?)new JsonObject
                {
                    ["id"] = (int?)wizardFields.FirstOrDefault(wizardField => Text(wizardField?["name"]) == Text(field?["value"]))?["id"] ?? index + 1,
                    ["name"] = Text(field?["value"]),
                    ["isMandatory"] = (bool?)field?["mandatory"] ?? false,
                }).ToArray());
                return (JsonNode?)blockRecord;
            }).ToArray());
            record["labels"] = plan["labels"]?.DeepClone() ?? new JsonArray();
            return record;
        }

        private static JsonObject Pick(JsonNode source, params string[] keys)
        {
            var picked = new JsonObject();
            foreach (string key in keys.Where(key => source.AsObject().ContainsKey(key)))
            {
                picked[key] = source[key]?.DeepClone();
            }
            return picked;
        }

        /// <summary>
        /// The text of a label: the DUT, the plan, the IL/RL verdict with every reading, and the polarity verdict.
        /// </summary>
        private static List<string> LabelLines(string labelName, string serialNumber, JsonNode plan, JsonObject combined)
        {
            JsonNode ilrl = combined["rl1"]!;
            JsonNode polarity = combined["pt1"]!;
            var lines = new List<string>
            {
                labelName,
                "Serial number: " + serialNumber,
                "Test plan: " + Text(plan["name"]),
                "IL/RL: " + Verdict(ilrl["status"], ilrl["isTestCompleted"]),
            };
            foreach (JsonNode? fiber in ilrl["fibers"]!.AsArray())
            {
                foreach (JsonNode? wavelength in fiber!["measurements"]!.AsArray())
                {
                    lines.Add($"  {Text(fiber["fiber"])} {Text(wavelength!["wavelength"])} nm: " + string.Join("  ", wavelength["results"]!.AsArray()
                        .Select(result => Text(result!["type"]) + " " + Reading((double)result["value"]!))));
                }
            }
            lines.Add("Polarity: " + Verdict(polarity["status"], null));
            lines.Add($"  expected {string.Join(" ", polarity["expectedMap"]!.AsArray())}, detected {string.Join(" ", polarity["detectedMap"]!.AsArray())}");
            return lines;
        }

        // -1000 stands for a reading that is missing.
        private static string Reading(double value)
        {
            return value == -1000 ? "--" : value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Verdict(JsonNode? status, JsonNode? completed)
        {
            if (status is null)
            {
                return "not tested";
            }
            return completed is not null && !(bool)completed ? "INCOMPLETE" : (bool)status ? "PASS" : "FAIL";
        }
    }
}
