// Stand-in for the XNS test server: keeps the posted results and answers them back as combined measurements.
using System.Globalization;
using System.Text.Json.Nodes;

namespace TestServer
{
    /// <summary>
    /// Keeps every body posted to <c>device/results</c> in memory and builds the combined measurements of a DUT
    /// from them: the latest post of each test block of the DUT's latest test plan, IL/RL posts into <c>rl1</c>
    /// and the polarity post into <c>pt1</c>.
    /// </summary>
    internal sealed class ResultsStore
    {
        // The reading keys in the order they claim a (fibre, wavelength, type) slot: rla before rl before rlb.
        private static readonly string[] ReadingKeys = ["il", "rla", "rl", "rlb", "rltotal", "length"];

        private readonly List<StoredResult> results = [];
        private readonly JsonArray plans;
        private readonly JsonArray stations;
        private readonly JsonArray devices;

        public ResultsStore(JsonArray plans, JsonArray stations, JsonArray devices)
        {
            this.plans = plans;
            this.stations = stations;
            this.devices = devices;
        }

        /// <summary>
        /// Keeps a posted body; returns why it was refused, or null when it was kept.
        /// </summary>
        public string? Add(PostedResult body)
        {
            if (string.IsNullOrEmpty(body.TestDut))
            {
                return "testDut is missing.";
            }
            JsonNode? plan = plans.FirstOrDefault(plan => Text(plan?["uuid"]) == body.TestPlan);
            JsonNode? block = plan?["testBlocks"]?.AsArray().FirstOrDefault(block => (int?)block?["id"] == body.TestBlockId);
            if (plan is null || block is null)
            {
                return $"Test plan {body.TestPlan} has no test block {body.TestBlockId}.";
            }
            string? type = Text(block["type"]);
            bool isPolarity = type is "Polarity" or "PT1" || (type is not ("IL/RL" or "RL1") && body.DetectedMap is not null);
            lock (results)
            {
                results.Add(new StoredResult(body, plan, block, isPolarity, DateTime.UtcNow));
            }
            return null;
        }

        /// <summary>
        /// Builds the <c>combined-measurements</c> document of a DUT, or returns null when nothing was posted for it.
        /// </summary>
        public JsonObject? GetCombined(string dutSerialNumber)
        {
            List<StoredResult> posts;
            lock (results)
            {
                posts = results.Where(result => result.Body.TestDut == dutSerialNumber).ToList();
            }
            if (posts.Count == 0)
            {
                return null;
            }
            // Only the latest plan counts, and each block's latest post, which holds all of that block's readings.
            JsonNode plan = posts[^1].Plan;
            List<StoredResult> latest = posts.Where(post => post.Plan == plan)
                .GroupBy(post => post.Body.TestBlockId)
                .Select(group => group.Last())
                .OrderBy(posts.IndexOf)
                .ToList();
            return new JsonObject
            {
                ["dutSerialNumber"] = dutSerialNumber,
                ["rl1"] = BuildILRL(plan, latest.Where(post => !post.IsPolarity).ToList()),
                ["pt1"] = BuildPolarity(latest.LastOrDefault(post => post.IsPolarity)),
                ["legacy"] = new JsonArray(),
            };
        }

        private JsonObject BuildILRL(JsonNode plan, List<StoredResult> posts)
        {
            var readings = new List<(string Fiber, int Wavelength, string Type, double Value)>();
            var testResults = new JsonObject();
            foreach (StoredResult post in posts)
            {
                foreach ((string fiber, var wavelengths) in post.Body.Results ?? [])
                {
                    foreach ((string wavelengthText, var values) in wavelengths)
                    {
                        if (!int.TryParse(wavelengthText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int wavelength))
                        {
                            continue;
                        }
                        foreach (string key in ReadingKeys.Where(values.ContainsKey))
                        {
                            (string target, string type) = MapReading(fiber, key);
                            if (!readings.Any(reading => reading.Fiber == target && reading.Wavelength == wavelength && reading.Type == type))
                            {
                                readings.Add((target, wavelength, type, values[key] ?? -1000));
                            }
                        }
                    }
                }
                foreach ((string expression, bool passed) in post.Body.Tests ?? [])
                {
                    testResults[expression] = passed;
                }
            }
            var fibers = readings.GroupBy(reading => reading.Fiber).Select(fiber => new JsonObject
            {
                ["fiber"] = fiber.Key,
                ["measurements"] = new JsonArray(fiber.GroupBy(reading => reading.Wavelength).Select(wavelength => new JsonObject
                {
                    ["wavelength"] = wavelength.Key,
                    ["results"] = new JsonArray(wavelength.Select(reading => new JsonObject { ["type"] = reading.Type, ["value"] = reading.Value }).ToArray<JsonNode?>()),
                }).ToArray<JsonNode?>()),
            });
            // Complete when every IL/RL block of the plan has a post that is not marked incomplete.
            IEnumerable<int?> ilrlBlockIds = plan["testBlocks"]!.AsArray()
                .Where(block => Text(block?["type"]) is "IL/RL" or "RL1")
                .Select(block => (int?)block?["id"]);
            bool completed = ilrlBlockIds.All(id => posts.Any(post => post.Body.TestBlockId == id && post.Body.TestStatus != "TEST_STATUS__INCOMPLETE"));
            return new JsonObject
            {
                ["fibers"] = new JsonArray(fibers.ToArray<JsonNode?>()),
                ["testResults"] = testResults,
                ["status"] = posts.Count == 0 ? null : posts.All(post => post.Body.Summary),
                ["info"] = new JsonArray(posts.Select(Information).ToArray<JsonNode?>()),
                ["isTestCompleted"] = posts.Count == 0 ? null : completed,
            };
        }

        private JsonObject BuildPolarity(StoredResult? post)
        {
            return new JsonObject
            {
                // The expected detector of every fibre is the polarity mapping of the block the result was posted for.
                ["expectedMap"] = post?.Block["specification"]?["procedures"]?[0]?["polarityMapping"]?.DeepClone() ?? new JsonArray(),
                ["detectedMap"] = new JsonArray((post?.Body.DetectedMap ?? []).Select(value => (JsonNode?)value).ToArray()),
                ["polarityFibers"] = new JsonArray((post?.Body.PolarityFibers ?? []).Select(value => (JsonNode?)value).ToArray()),
                ["status"] = post?.Body.Summary,
                ["info"] = post is null ? new JsonArray() : new JsonArray(Information(post)),
            };
        }

        private JsonObject Information(StoredResult post)
        {
            JsonNode? device = devices.FirstOrDefault(device => Text(device?["uid"]) == post.Body.SerialNum);
            JsonNode? station = stations.FirstOrDefault(station => device is not null && (int?)station?["id"] == (int?)device["stationId"]);
            return new JsonObject
            {
                ["station"] = Text(station?["name"]) ?? "",
                ["testPlan"] = Text(post.Plan["name"]),
                ["testBlock"] = Text(post.Block["name"]),
                ["fieldResponses"] = new JsonObject((post.Body.Fields ?? []).Select(field => KeyValuePair.Create(field.Key, (JsonNode?)field.Value))),
                ["measurementDate"] = post.ReceivedAt.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                ["testPlanUUID"] = post.Body.TestPlan,
                ["testBlockUUID"] = Text(post.Block["uuid"]),
                ["deviceSerialNumber"] = post.Body.SerialNum,
            };
        }

        /// <summary>
        /// Where a posted reading is read back from: a dual fibre ("1ab") keeps its end-A readings under "1a" and its
        /// end-B return loss under "1b"; a single-ended fibre keeps every return loss as its one "rl".
        /// </summary>
        private static (string Fiber, string Type) MapReading(string fiber, string key)
        {
            bool dual = fiber.Contains('a', StringComparison.OrdinalIgnoreCase) && fiber.Contains('b', StringComparison.OrdinalIgnoreCase);
            string number = new(fiber.TakeWhile(char.IsDigit).ToArray());
            string endA = dual ? number + "a" : fiber;
            return key switch
            {
                "il" => dual ? (endA, "iltotal") : (fiber, "il"),
                "rla" => (endA, "rl"),
                "rlb" => (dual ? number + "b" : fiber, "rl"),
                "rl" => (fiber, "rl"),
                _ => (endA, key),
            };
        }

        /// <summary>
        /// The text of a JSON value (string or number), or null.
        /// </summary>
        public static string? Text(JsonNode? node)
        {
            return node is JsonValue value ? value.ToString() : null;
        }
    }
}
