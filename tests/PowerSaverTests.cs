/*
 * Tests one shared PowerSaver that a background thread runs frame after frame, by sending it byte
 * messages over a local TCP connection and polling the static brightness, frame rate and overlay
 * alpha. Every test shares those statics and the instance, so each one sets its own starting
 * values first.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PowerSaverTests
{
    static readonly PowerSaver _powerSaver = new PowerSaver { rotateThis = new Transform(), image = new Image() };

    static PowerSaverTests()
    {
        // The first Frame runs here, invoking Start before any test checks vSyncCount.
        _powerSaver.Frame();
        new Thread(() => { while (true) _powerSaver.Frame(); }) { IsBackground = true }.Start();
    }

    static string Send(params byte[] message)
    {
        using var client = new TcpClient("127.0.0.1", 9512);
        client.GetStream().Write(message);
        // Reads until the server closes the connection, giving the whole reply, such as "ok" or
        // "no".
        return new StreamReader(client.GetStream()).ReadToEnd();
    }

    static bool Reaches(Func<bool> state)
    {
        return SpinWait.SpinUntil(state, 10000);
    }

    [Fact]
    public void PowerSaveDimsThenDropsTo3Fps()
    {
        Screen.brightness = 0;
        Send(6, 9, 1, 0);
        // The result is ignored: the wait only lets the first command take effect before the
        // opposite one is sent.
        Reaches(() => Screen.brightness > 0);
        Assert.Equal("ok", Send(6, 9, 0, 0));
        Assert.True(Reaches(() => Screen.brightness == 0 && _powerSaver.image.color.a == 1 && Application.targetFrameRate == 3));
    }

    [Fact]
    public void WakeGoesTo30FpsAndBrightens()
    {
        Screen.brightness = 1;
        Application.targetFrameRate = 3;
        Send(6, 9, 0, 0);
        Reaches(() => Screen.brightness < 1);
        Assert.Equal("ok", Send(6, 9, 1, 0));
        Assert.True(Reaches(() => Application.targetFrameRate == 30 && Screen.brightness == 1 && _powerSaver.image.color.a == 0));
    }

    [Fact]
    public void OtherMessagesChangeNothing()
    {
        Screen.brightness = 0.5f;
        Application.targetFrameRate = 30;
        // A zero linger time makes Close reset the connection without sending bytes, and the sends
        // below still expect answers.
        new TcpClient("127.0.0.1", 9512) { LingerState = new(true, 0) }.Close();
        Assert.Equal("no", Send(6, 9));
        Assert.Equal("ok", Send(1, 2, 3, 4));
        Thread.Sleep(1000);
        Assert.Equal(0.5f, Screen.brightness);
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void StartTurnsVSyncOffAndTheObjectTurns()
    {
        Assert.Equal(0, QualitySettings.vSyncCount);
        var start = _powerSaver.rotateThis.eulerAngles.y;
        Assert.True(Reaches(() => _powerSaver.rotateThis.eulerAngles.y >= start + 3));
    }
}
