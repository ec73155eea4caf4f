// The scene's part: creates the PowerSaver with what the scene hands it and runs its frames.
using System;
using UnityEngine;
using UnityEngine.UI;

var powerSaver = new PowerSaver { rotateThis = new Transform(), image = new Image() };
var next = DateTime.Now;
while (true)
{
    powerSaver.Frame();
    // Frames run on every pass; the status line prints at most once a second.
    if (DateTime.Now < next)
        continue;
    next = DateTime.Now.AddSeconds(1);
    Console.WriteLine($"brightness {Screen.brightness:0.00}, overlay alpha {powerSaver.image.color.a:0.00}, {Application.targetFrameRate} fps, turned {powerSaver.rotateThis.eulerAngles.y:0}°");
}
