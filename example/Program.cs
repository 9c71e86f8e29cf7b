using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts the game: builds the boot scene, then runs the frame loop for SECONDS of game time (default 5)
// or until the game quits, printing each scene as it loads.
float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
Host.Boot();
Engine.Run(seconds);
Console.WriteLine("Stopped after " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s in scene " + SceneManager.GetActiveScene().name);
