/*
 * Hosts a small HTTP API on port 26000 that turns each incoming request into a messenger message
 * and maps the reply to an HTTP status code. The constructor registers three path prefixes, starts
 * the listener and arms a single BeginGetContext. APICallback then completes that request, reads
 * the body, dispatches on the raw URL, awaits the reply, closes the response and only then arms
 * the next BeginGetContext, so requests are handled one after another. A listener that fails to
 * start is reported through FailedToStartServerMessage instead of an exception, and Dispose ends
 * the loop by closing the listener.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.API;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Testing;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace CableAssembly.Models.API
{
    /// <summary>
    /// Provides a RESTful interface to create and control tests.
    /// </summary>
    internal class APIServer : IDisposable
    {
        private readonly HttpListener apiListener;

        /// <summary>
        /// Port on which to host the API.
        /// </summary>
        private const int PORT = 26000;
        private readonly IMessenger messenger;
        /// <summary>
        /// Shared by request parsing and response writing; case-insensitive matching lets a body
        /// field named testPlan or TestPlan bind to the same property.
        /// </summary>
        private readonly JsonSerializerOptions serializerOptions;

        /// <summary>
        /// POST request to begin a test.
        /// </summary>
        private const string PUSH_TEST_PLAN_API = "/api/pushTestPlan";

        /// <summary>
        /// POST request to update field values.
        /// </summary>
        private const string PUSH_FIELDS_API = "/api/pushFields";

        /// <summary>
        /// GET request to query DUT count from the station.
        /// </summary>
        private const string GET_DUT_COUNT = "/api/dut/count";

        public APIServer(IMessenger messenger)
        {
            this.messenger = messenger;
            serializerOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };

            // The + host wildcard accepts these paths on any host name or address of the machine,
            // and HttpListener requires each prefix to end with a slash.
            apiListener = new HttpListener();
            apiListener.Prefixes.Add($"http://+:{PORT}{PUSH_TEST_PLAN_API}/");
            apiListener.Prefixes.Add($"http://+:{PORT}{PUSH_FIELDS_API}/");
            apiListener.Prefixes.Add($"http://+:{PORT}{GET_DUT_COUNT}/");

            // Start can throw, for example HttpListenerException when a prefix cannot be
            // registered. The catch keeps the constructor from failing, so the instance still
            // exists, but BeginGetContext is never armed and no request is ever handled.
            try
            {
                apiListener.Start();
                // Set up the callback.
                apiListener.BeginGetContext(new AsyncCallback(APICallback), null);
            }
            catch (Exception e)
            {
                messenger.Send(new FailedToStartServerMessage(e.Message));
            }
        }

        /// <summary>
        /// Disposes resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Closes the listener; a pending APICallback ends the loop when EndGetContext then
            // raises ObjectDisposedException, the only exception caught around that call.
            apiListener.Close();
        }

        /// <summary>
        /// Callback for HTTP requests.
        /// </summary>
        /// <param name="result">Resulting state</param>
        private async void APICallback(IAsyncResult result)
        {
            // Get the context.
            HttpListenerContext context;
            try
            {
                context = apiListener.EndGetContext(result);
            }
            catch (ObjectDisposedException)
            {
                // The listener has been disposed, so stop the callback.
                return;
            }

            // Get the request message.
            string reqMessage;
            try
            {
                // Disposing the reader also closes the request input stream; with no encoding
                // given, StreamReader decodes the body as UTF-8 unless a byte order mark says
                // otherwise.
                using (var body = new StreamReader(context.Request.InputStream))
                {
                    reqMessage = body.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // The request body could not be read, so drop this request and keep listening.
                context.Response.Abort();
                // Re-arm here because the early return skips the BeginGetContext at the end of the
                // method; without it the server would stop taking requests.
                apiListener.BeginGetContext(new AsyncCallback(APICallback), null);
                return;
            }

            // Depending on which api was called... do different things.
            switch (context.Request.RawUrl)
            {
                // RawUrl is compared exactly, query string included, so /api/pushTestPlan?x=1 or
                // /api/pushTestPlan/ does not match this case and falls to the default branch.
                case PUSH_TEST_PLAN_API:
                    try
                    {
                        // Malformed JSON throws JsonException, which the general catch below turns
                        // into 500 Internal Server Error.
                        ExternalTest test = JsonSerializer.Deserialize<ExternalTest>(reqMessage, serializerOptions);
                        // The handler's reply is awaited before a status is chosen, so this
                        // callback, and with it the next BeginGetContext, waits until the test
                        // request has been answered.
                        EExternalTestMessageResponse response = await messenger.Send(new ExternalTestMessage(test));

                        // Send a specific status code based on the response.
                        switch (response)
                        {
                            // Each rejection reason maps to a status code plus a StatusDescription
                            // that HTTP sends as the reason phrase; for example,
                            // CouldNotFindTestPlan gives 404 with the missing-plan text.
                            case EExternalTestMessageResponse.NoDUTResultsExistForTestBlock:
                                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                                context.Response.StatusDescription = $"No DUT results exist for the test block.";
                                break;
                            case EExternalTestMessageResponse.DUTResultsExistForDifferentTestPlan:
                                context.Response.StatusCode = (int)HttpStatusCode.Conflict;
                                context.Response.StatusDescription = $"DUT results exist but they are for a different test plan.";
                                break;
                            case EExternalTestMessageResponse.TestAlreadyInProgress:
                                context.Response.StatusCode = (int)HttpStatusCode.Conflict;
                                context.Response.StatusDescription = $"Another test is already in progress.";
                                break;
                            case EExternalTestMessageResponse.CouldNotFindTestPlan:
                                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                                context.Response.StatusDescription = $"XNS does not contain the specified test plan.";
                                break;
                            case EExternalTestMessageResponse.CouldNotFindTestBlock:
                                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                                context.Response.StatusDescription = $"The test plan does not contain one of the specified test blocks.";
                                break;
                            case EExternalTestMessageResponse.InvalidTestPlan:
                                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                                context.Response.StatusDescription = $"The specified test plan is invalid.";
                                break;
                            case EExternalTestMessageResponse.HardwareCannotRunTestBlock:
                                context.Response.StatusCode = (int)HttpStatusCode.Conflict;
                                context.Response.StatusDescription = "The hardware cannot run the specified test block.";
                                break;
                            // Any reply not listed above yields 200 OK with an empty body.
                            default:
                                context.Response.StatusCode = (int)HttpStatusCode.OK;
                                break;
                        }
                        context.Response.Close();
                    }
                    catch (HttpRequestException)
                    {
                        // An HttpRequestException raised while handling the request is reported as
                        // 504 Gateway Timeout rather than the generic 500 below.
                        context.Response.StatusCode = (int)HttpStatusCode.GatewayTimeout;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.Response.Close();
                    }
                    break;
                case PUSH_FIELDS_API:
                    try
                    {
                        ExternalFields fields = JsonSerializer.Deserialize<ExternalFields>(reqMessage, serializerOptions);
                        bool success = await messenger.Send(new ExternalFieldsMessage(fields));

                        // The handler answers only true or false, so a failure carries no cause
                        // and is always sent as 409 Conflict.
                        if (success)
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.OK;
                        }
                        else
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.Conflict;
                        }

                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.Response.Close();
                    }
                    break;
                case GET_DUT_COUNT:
                    try
                    {
                        // Get the DUT count set on the station
                        int dutCount = messenger.Send(new DUTCountRequestMessage());
                        // Check for disabled DUT count
                        if (dutCount < 0)
                        {
                            // A negative count means the count is disabled. The text is serialized
                            // as a JSON string literal, so the body arrives in double quotes with
                            // status 409.
                            SendJSONResponse<string>(context, "DUT Count is disabled. Please check if test is loaded or has DUT count enabled.", (int)HttpStatusCode.Conflict);
                            // This break leaves the outer switch, so the BeginGetContext after it
                            // still runs.
                            break;
                        }
                        // Send value
                        SendJSONResponse<DUTCountResponse>(context, new DUTCountResponse(dutCount), (int)HttpStatusCode.OK);
                    }
                    catch (Exception)
                    {
                        // Any failure while requesting the count or writing the JSON body ends
                        // here with 500.
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.Response.Close();
                    }
                    break;
                // Prefixes match by path start, so a URL such as /api/dut/count/extra still
                // reaches this callback and gets 500 here.
                default:
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    context.Response.Close();
                    break;
            }

            // Go back to listening for new message
            apiListener.BeginGetContext(new AsyncCallback(APICallback), null);
        }

        /// <summary>
        /// Sets status, length and content type before writing because HttpListener sends the
        /// headers with the first body write; Close then ends the response. With a count of 5, the
        /// body is {"dutCount":5}.
        /// </summary>
        private void SendJSONResponse<T>(HttpListenerContext context, T res, int statusCode = (int)HttpStatusCode.OK)
        {
            string jsonResponse = JsonSerializer.Serialize<T>(res, serializerOptions);
            byte[] buf = Encoding.UTF8.GetBytes(jsonResponse);
            context.Response.StatusCode = statusCode;
            context.Response.ContentLength64 = buf.Length;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(buf, 0, buf.Length);
            context.Response.Close();
        }
    }

    /// <summary>
    /// JsonPropertyName fixes the key as dutCount regardless of serializer options. Serialization
    /// reads only the getter, so the one constructor with a parameter is enough for writing
    /// responses.
    /// </summary>
    internal class DUTCountResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("dutCount")]
        public int DUTCount { get; set; }

        public DUTCountResponse(int dutCount)
        {
            DUTCount = dutCount;
        }
    }
}
