// Stands in for the project's web database and its model file host, which can't be had
// here: a small working replacement over a scenario folder (such as samples/). Every
// answer is computed from the folder's files.
//   ScenarioServer <folder> [api port, default 3000] [file port, default 8080]
//   GET /api/lookupinfo?days=MASK&from=S&until=S[&UTMx=X&UTMy=Y&range=R]
//       the scenarios that share a day with MASK, meet from..until and, for a range above 0,
//       whose UTM rectangle meets the square of +-range around (UTMx, UTMy)
//   GET /api/keyframepages?name=NAME&i=I   page I (600 s of keyframes) of a scenario
//   GET /uploads/PATH                      the folder's file at PATH
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml;

public static class Program
{
    const int PAGESECS = 600;
    static string s_folder;

    public static void Main(string[] args)
    {
        s_folder = Path.GetFullPath(args[0]);
        string apiport = args.Length > 1 ? args[1] : "3000";
        string fileport = args.Length > 2 ? args[2] : "8080";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + apiport + "/api/");
        listener.Prefixes.Add("http://localhost:" + fileport + "/uploads/");
        listener.Start();
        Console.WriteLine("ScenarioServer: " + s_folder + " at http://localhost:" + apiport + "/api and http://localhost:" + fileport + "/uploads/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                answer(context);
            }
            catch (Exception e)
            {
                send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }
    }

    static void answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        NameValueCollection query = context.Request.QueryString;
        if (path == "/api/lookupinfo")
        {
            sendJson(context, lookupInfo(query));
            return;
        }
        if (path == "/api/keyframepages")
        {
            sendJson(context, keyframePages(query["name"], int.Parse(query["i"])));
            return;
        }
        string file = Path.Combine(s_folder, Uri.UnescapeDataString(path.Substring("/uploads/".Length)));
        if (path.StartsWith("/uploads/") && File.Exists(file))
        {
            send(context, 200, "application/octet-stream", File.ReadAllBytes(file));
            return;
        }
        send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found: " + path));
    }

    static List<object> lookupInfo(NameValueCollection query)
    {
        List<object> results = new List<object>();
        string days = query["days"] ?? "1111111";
        double from = number(query["from"] ?? "0");
        double until = number(query["until"] ?? "86400");
        double range = number(query["range"] ?? "0");
        string[] files = Directory.GetFiles(s_folder, "*.scenario");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            string xml = File.ReadAllText(file);
            XmlElement s = scenarioElement(xml);
            string scenariodays = s.GetAttribute("daysofweekstartmonday");
            bool day = false;
            for (int i = 0; i < days.Length && i < scenariodays.Length; i++)
            {
                day |= days[i] == '1' && scenariodays[i] == '1';
            }
            bool time = number(s, "startsecondsfrommidnight") <= until && number(s, "endsecondsfrommidnight") >= from;
            bool place = true;
            if (range > 0)
            {
                double x = number(query["UTMx"]), y = number(query["UTMy"]);
                place = number(s, "minUTMx") <= x + range && number(s, "maxUTMx") >= x - range
                    && number(s, "minUTMy") <= y + range && number(s, "maxUTMy") >= y - range;
            }
            if (day && time && place)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                results.Add(new { name = name, nodeString = xml, keyframeString = keyframeArray(name) });
            }
        }
        return results;
    }

    // a page holds PAGESECS seconds of keyframes, in the keyframe array file's form
    static List<object> keyframePages(string name, int i)
    {
        List<object> results = new List<object>();
        XmlElement s = scenarioElement(File.ReadAllText(Path.Combine(s_folder, name + ".scenario")));
        int perpage = (int)Math.Round(PAGESECS * number(s, "keyframespersecond"));
        string[] tokens = keyframeArray(name).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int nframes = int.Parse(tokens[0]);
        int perframe = int.Parse(tokens[1]) * int.Parse(tokens[2]);
        List<string> values = new List<string>();
        for (int t = 3; t < tokens.Length; t++)
        {
            if (tokens[t].EndsWith("Z"))
            {
                for (int z = int.Parse(tokens[t].TrimEnd('Z')); z > 0; z--)
                {
                    values.Add("0");
                }
            }
            else
            {
                values.Add(tokens[t]);
            }
        }
        int first = i * perpage;
        int count = Math.Min(perpage, nframes - first);
        if (i >= 0 && count > 0)
        {
            string frames = count + " " + tokens[1] + " " + tokens[2] + " " + string.Join(" ", values.GetRange(first * perframe, count * perframe));
            results.Add(new { name = name, i = i, frames = frames });
        }
        return results;
    }

    static string keyframeArray(string name)
    {
        string file = Path.Combine(s_folder, name + "_floats_array.txt");
        return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
    }

    static XmlElement scenarioElement(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return (XmlElement)doc.GetElementsByTagName("scenario")[0];
    }

    static double number(XmlElement e, string attribute)
    {
        return number(e.GetAttribute(attribute));
    }

    static double number(string s)
    {
        double d;
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    static void sendJson(HttpListenerContext context, List<object> results)
    {
        send(context, 200, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(results)));
    }

    static void send(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
