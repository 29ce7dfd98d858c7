using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the client as the example does, with its own PlayerPrefs file, and keeps what the device shows.</summary>
public class Game : IDisposable
{
    public readonly Host Host = new Host();
    public readonly List<string> Lines = new List<string>();

    static Servers.MatchServer match;
    static int webPort;

    /// <summary>The stand-in servers, started once for all tests on free ports of this machine.</summary>
    static void StartServers()
    {
        if (match != null) return;
        match = new Servers.MatchServer(0, "spring", 3, 300);
        match.Start();
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        webPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new Servers.WebServer(webPort).Start();
    }

    public static int MatchPort { get { return match.Port; } }

    public Game(bool local = true)
    {
        StartServers();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "shogi-tests-" + Guid.NewGuid() + ".json");
        NewRun();
        Runtime.Reset();
        WebMediator.Reset();
        Runtime.Output = line => Lines.Add(line);
        Host.PointAtThisMachine("127.0.0.1", match.Port, webPort);
        Host.Start();
        Host.Run(0.5f);
    }

    /// <summary>A new run of the app on the same device: PlayerPrefs and the practice records are read again.</summary>
    public static void NewRun()
    {
        PlayerPrefs.Reload();
        typeof(PracticeShogiData).GetField("games", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    public void Run(float seconds) { Host.Run(seconds); }
    public void Do(string command) { Host.Command(command); Host.Run(0.1f); }

    /// <summary>Runs frames until the condition holds, failing after the given seconds of real time.</summary>
    public void Until(Func<bool> condition, float seconds = 20)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; last lines: " + string.Join(" / ", Lines.Skip(Math.Max(0, Lines.Count - 8))));
            Host.Run(0.05f);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>The game-view point of a square, as PositionManager reads taps.</summary>
    public static string Tap(int square)
    {
        float x = 0.02167f + (9 - square / 10 + 0.5f) * 0.96043f / 9, y = 0.1108f + (9 - square % 10 + 0.5f) * 0.6998f / 9;
        return "tap " + x + " " + y;
    }

    public bool Saw(string text) { return Lines.Any(l => l.Contains(text)); }

    public void Dispose()
    {
        Host.Quit();
        Runtime.Reset();
        Runtime.Output = Console.WriteLine;
        File.Delete(PlayerPrefs.FilePath);
    }
}

/// <summary>A tester's line to the stand-in match server, sent on to the other clients (ADMIN).</summary>
public static class Admin
{
    public static void Send(string line)
    {
        using (var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", Game.MatchPort))
        using (var writer = new StreamWriter(tcp.GetStream()))
        {
            writer.WriteLine("ADMIN " + line);
            writer.Flush();
            System.Threading.Thread.Sleep(100);
        }
    }
}
