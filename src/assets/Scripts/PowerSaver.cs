/*
 * Dims the screen into a power-saving state, or restores it, on commands received over TCP port
 * 9512. A background thread accepts one connection at a time, reads one message, replies "ok" or
 * "no", and stores a fade coroutine in the shared _action delegate. RunOnMain, on Unity's main
 * thread, runs and clears that delegate every 0.01 seconds. FadeOut and FadeIn step
 * Screen.brightness by 0.01 per frame and mirror it in the overlay's alpha. The frame cap drops to
 * 3 after a full fade-out and returns to 30 on fade-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerSaver : MonoBehaviour
{
    public Transform rotateThis;
    private float _time = 0f;
    System.Net.Sockets.TcpListener tcpListener;
    Action _action;

    bool _powersave = false;
    bool _framerate = false;

    public Image image;

    bool _update = false;
    bool _fixedupdate = true;

    private void Start()
    {
        image.color = Color.clear;
        // vSync is turned off so that Application.targetFrameRate takes effect.
        QualitySettings.vSyncCount = 0;
        StartCoroutine(RunOnMain());
        tcpListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, 9512);
        tcpListener.Start();
        ServerListener();
    }

    private void Update()
    {
        if (_update)
            rotateThis.eulerAngles += new Vector3(0, 1, 0);
    }

    private void FixedUpdate()
    {
        if (_fixedupdate)
            rotateThis.eulerAngles += new Vector3(0, 1, 0);
    }

    void ServerListener()
    {
        System.Threading.Thread serverThread = new System.Threading.Thread(() =>
        {
            var socket = tcpListener.AcceptSocket();
            while (true)
            {
                var buffer = new byte[8];
                var receivedSize = socket.Receive(buffer, System.Net.Sockets.SocketFlags.None, out _);
                // Only a message of exactly 4 bytes is accepted; a 4-byte message without the 6, 9
                // header still gets "ok" but queues nothing.
                if (receivedSize == 4)
                {
                    socket.Send(System.Text.Encoding.ASCII.GetBytes("ok"), System.Net.Sockets.SocketFlags.None, out _);
                    Debug.Log("good command");
                    if (buffer[0] == 6 && buffer[1] == 9)
                    {
                        // A zero in byte 2 fades out and any other value fades in; byte 3 is not
                        // read.
                        if (buffer[2] == 0)
                        {
                            _action = () => StartCoroutine(FadeOut());
                            Debug.Log("fadeout");
                        }
                        else
                        {
                            _action = () => StartCoroutine(FadeIn());
                            Debug.Log("fadein");
                        }
                    }
                }
                else
                {
                    Debug.Log("bad command");
                    socket.Send(System.Text.Encoding.ASCII.GetBytes("no"), System.Net.Sockets.SocketFlags.None, out _);
                }
                // Each connection carries one message, then the thread blocks for the next client.
                socket.Close();
                System.Threading.Thread.Sleep(10);
                socket = tcpListener.AcceptSocket();
            }
        });
        serverThread.Start();
    }

    private void OnDestroy()
    {
        tcpListener.Stop();
    }

    IEnumerator RunOnMain()
    {
        while (true)
        {
            if (_action != null)
            {
                // If several commands arrive within one tick, only the last one queued runs.
                _action();
                _action = null;
            }

            yield return new WaitForSecondsRealtime(0.01f);
        }
    }

    IEnumerator FadeIn()
    {
        _powersave = false;
        Application.targetFrameRate = 30;
        // Each fade sets _powersave, so a newer fade ends an older one's loop. At brightness 0.3,
        // for example, the overlay alpha is 0.7.
        while (!_powersave && Screen.brightness < 1)
        {
            Screen.brightness += 0.01f;
            Color temp = image.color;
            temp.a = 1 - Screen.brightness;
            image.color = temp;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeOut()
    {
        _powersave = true;
        while (_powersave && Screen.brightness > 0)
        {
            Screen.brightness -= 0.01f;
            Color temp = image.color;
            temp.a = 1 - Screen.brightness;
            image.color = temp;
            yield return new WaitForEndOfFrame();
        }
        // The frame cap is lowered only if no fade-in has cleared the flag meanwhile.
        if (_powersave)
            Application.targetFrameRate = 3;
    }
}
