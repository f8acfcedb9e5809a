// Stand-in for the game's HTTP server: takes POST /<api> with
// the request's JSON object as the body and answers a JSON object whose "result" is 0 on success,
// otherwise the fail type the client hands to the scene's ...Fail method. A plain stand-in: no
// persistence, no anti-cheat, in-app payments unpaid unless test code turns PaysInApp on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The fail type of a Play request whose session no user holds.</summary>
        public const int FAIL_NO_SESSION = 99;

        readonly HttpListener m_pListener = new HttpListener();
        readonly Dictionary<string, Func<JsonObject, JsonObject>> m_dApis = new Dictionary<string, Func<JsonObject, JsonObject>>();
        readonly Users m_pUsers = new Users();

        /// <summary>http://127.0.0.1:port, without the closing '/'.</summary>
        public string Url { get; private set; }

        /// <summary>The users the stand-in keeps; tests set up a user's state through it.</summary>
        public Users Users { get { return m_pUsers; } }

        public Server(int port)
        {
            Url = "http://127.0.0.1:" + port;
            m_pListener.Prefixes.Add(Url + "/");
            AddLoginApis();
            AddExploreApis();
            AddLobbyApis();
            AddShelterApis();
            AddCitizenApis();
            AddItemApis();
            AddAccountApis();
            AddPvPApis();
        }

        public void Start()
        {
            m_pListener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            m_pListener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = m_pListener.GetContext(); }
                catch (Exception) { return; }   // stopped
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            string api = context.Request.Url.AbsolutePath.Trim('/');
            Func<JsonObject, JsonObject> handler;
            int status = 200;
            string text;
            if (context.Request.HttpMethod != "POST" || !m_dApis.TryGetValue(api, out handler))
            {
                status = 404;
                text = "no api " + api;
            }
            else
            {
                try
                {
                    JsonObject request = JsonNode.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()).AsObject();
                    lock (m_pUsers) text = WithPostCount(SessionUser(request), handler(request)).ToJsonString();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(api + ": " + e);
                    status = 500;
                    text = e.Message;
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static JsonObject Result(int result) { return new JsonObject { ["result"] = result }; }

        /// <summary>Every answer to a user's session says how many mails wait in its storage.</summary>
        static JsonObject WithPostCount(User user, JsonObject answer)
        {
            if (user != null) answer["postCnt"] = user.m_pData["posts"].AsArray().Count;
            return answer;
        }

        /// <summary>The user of a Play request's session, or null.</summary>
        User SessionUser(JsonObject request)
        {
            return m_pUsers.FindBySession((string)request["sessId"]);
        }
    }
}
