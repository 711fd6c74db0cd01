/*
 * These tests run the scenario server in process over the samples folder and check what the web
 * interfaces read from it: scenarios selected by days, times and place, keyframes, and OBJ model
 * parts. ScenarioServerFixture starts one server that every test in ServerTests shares, and it
 * hands out the API and uploads base URLs. The older interface has its server address fixed, so
 * its test starts a second server on port 3000. The viewer tests point the script's URLs at the
 * fixture's server before its first frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// the scenario server over the samples, on a free loopback port, for the whole class
public class ScenarioServerFixture
{
    /// <summary>
    /// Both URLs use the same port, one for the API and one for the uploaded files.
    /// </summary>
    public readonly string Api, Files;

    public ScenarioServerFixture()
    {
        int port = start(freePort());
        Api = "http://localhost:" + port + "/api";
        Files = "http://localhost:" + port + "/uploads/";
    }

    /// <summary>
    /// Binding to port 0 makes the system pick a free port. The listener is stopped straight away
    /// so the server can bind that port.
    /// </summary>
    static int freePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static int start(int port)
    {
        // a port that is taken leaves no server, and the test's queries fail
        Thread server = new Thread(() =>
        {
            try
            {
                // The port is passed as a string, and the same value goes in twice.
                Program.Main(new[] { Viewer.Samples, "" + port, "" + port });
            }
            catch (HttpListenerException)
            {
            }
        });
        // As a background thread, the server does not keep the test process alive once the tests
        // end.
        server.IsBackground = true;
        server.Start();
        // This polls a sample file until the request comes back with no error, for up to 100 tries
        // of 50 ms, about 5 s. The port is returned whether or not the server answered in that
        // time.
        for (int i = 0; i < 100 && !string.IsNullOrEmpty(new WWW("http://localhost:" + port + "/uploads/weather.xml").error); i++)
        {
            Thread.Sleep(50);
        }
        return port;
    }
}

public class ServerTests : IClassFixture<ScenarioServerFixture>
{
    readonly ScenarioServerFixture m_server;

    public ServerTests(ScenarioServerFixture server)
    {
        m_server = server;
    }

    /// <summary>
    /// With x, y and range left at 0 the place does not narrow the result, as the first assertion
    /// shows by getting both scenarios.
    /// </summary>
    List<Scenario> query(string days, int from, int until, int x = 0, int y = 0, int range = 0)
    {
        return DB4WebInterface.GetScenarios(days, from, until, x, y, range, m_server.Api);
    }

    [Fact]
    public void GetsTheScenariosThatATimeADayAndAPlaceSelect()
    {
        Assert.Equal(new[] { "Harbour", "Railway" }, query("1111111", 0, 86400).Select(s => s.m_title));
        Assert.Equal(new[] { "Harbour" }, query("1111111", 36000, 36600).Select(s => s.m_title));
        // The days string has seven flags, and only the last one is set here.
        Assert.Equal(new[] { "Railway" }, query("0000001", 0, 86400).Select(s => s.m_title));
        // Only Railway lies within 200 of this point, while 100,100 is near neither scenario.
        Assert.Equal(new[] { "Railway" }, query("1111111", 0, 86400, 540500, 5810500, 200).Select(s => s.m_title));
        Assert.Empty(query("1111111", 0, 86400, 100, 100, 200));

        // keyframes come from the page of the query's time and the next: 30 frames each
        Scenario harbour = query("1111111", 36000, 36600)[0];
        Assert.Equal(60, harbour.m_keyframes.Count);
        // Pages of 30 frames over 600 s give 20 s a frame. Frame 45 is 900 s in, so Belle is at
        // 530100 + 0.5 × 900 = 530550.
        Assert.Equal(530100 + 0.5 * 20 * 45, harbour.m_keyframes[45].m_nodes[37, KeyFrame.TX]);
        // A time past 36600 gets the page that starts there, and fewer frames follow it than the
        // first query's 60.
        Scenario later = query("1111111", 36700, 37200)[0];
        Assert.Equal(36600, later.m_startsecondsfrommidnight);
        Assert.Equal(31, later.m_keyframes.Count);

        GameObject viewer = new GameObject("viewer");
        List<GameObject> parts = DB4WebInterface.GetOBJModels(viewer.AddComponent<ScenarioControlScript>(), "comet", "hull", m_server.Files + "models/");
        // The second part of the same model gets the suffix __2.
        Assert.Equal(new[] { "hull", "hull__2" }, parts.Select(p => p.name));
        Assert.Equal(4, parts[1].GetComponent<MeshFilter>().mesh.vertices.Length);

        // a thing whose folder has no counts file has its one model
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "harbour"));
        File.Copy(Path.Combine(Viewer.Samples, "models", "harbour", "quay.obj"), Path.Combine(folder, "harbour", "quay.obj"));
        // The folder is given as a file URI with a trailing slash, so the thing and model names
        // resolve inside it.
        parts = DB4WebInterface.GetOBJModels(viewer.GetComponent<ScenarioControlScript>(), "harbour", "quay", new Uri(folder + "/").AbsoluteUri);
        Assert.Equal(new[] { "quay" }, parts.Select(p => p.name));
    }

    [Fact]
    public void TheOlderFormGetsScenariosAndKeyframesInOneQuery()
    {
        // DBWebInterface names its server: http://localhost:3000/api
        ScenarioServerFixture.start(3000);
        List<Scenario> scenarios = DBWebInterface.GetScenarios("1111100", 0, 86400);

        Scenario harbour = Assert.Single(scenarios);
        // The single query returns 61 keyframes, where the newer form fetches pages.
        Assert.Equal(61, harbour.m_keyframes.Count);
        // Frame 30 at 20 s a frame is 600 s in: 530100 + 0.5 × 600 = 530400.
        Assert.Equal(530400, harbour.m_keyframes[30].m_nodes[37, KeyFrame.TX]);
    }

    [Fact]
    public void TheViewerShowsTheScenariosOfTheDatabaseWithTheirModels()
    {
        // The settings run before the first frame, so the script queries this server for 36300 to
        // 44000.
        ScenarioControlScript script = Viewer.start(null, s =>
        {
            s.m_apiurl = m_server.Api;
            s.m_fileshosturl = m_server.Files + "models/";
            s.m_fromsecs = 36300;
            s.m_untilsecs = 44000;
        });
        Viewer.run(9, 0.1f);

        Assert.Equal(2, script.m_scenarios.Count);
        // The step in start plus 9 more steps of 0.1 s makes 1 s past 36300.
        Assert.Equal(36301, script.m_time, 3);
        // The origin puts Belle's start at 100, and 301 s at 0.5 m/s add 150.5.
        Assert.Equal(100 + 0.5 * 301, Viewer.node(script, 0, 37).localPosition.x, 1);
        Assert.Equal("hull__2", Viewer.node(script, 0, 5).GetChild(1).gameObject.name);
        Assert.Equal("body", Viewer.node(script, 1, 5).GetChild(0).gameObject.name);
    }

    [Fact]
    public void TheViewerOpensAScenarioByURL()
    {
        ScenarioControlScript script = Viewer.start(m_server.Files + "harbour.scenario");
        Viewer.run(3, 0.1f);

        Scenario harbour = Assert.Single(script.m_scenarios);
        Assert.Equal(61, harbour.m_keyframes.Count);
        Assert.Equal("quay", Viewer.node(script, 0, 1).GetChild(0).gameObject.name);
        // x follows the clock from 36000, whatever time the three frames reached.
        Assert.Equal(100 + 0.5 * (script.m_time - 36000), Viewer.node(script, 0, 37).localPosition.x, 1);
    }
}
