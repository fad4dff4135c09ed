// Stand-in for the 3D people-counting camera (see DepthCameraStandIn.cs): serves its text protocol on this machine.
using System;
using System.IO;
using System.Threading;

namespace DepthCamera3D
{
    internal static class Program
    {
        /// <summary>
        /// DepthCamera3D.exe [--port N] [--password P] [--frame-ms N] tracks.txt: plays the people of the tracks file
        /// (one line a frame: "id:x,y,heightMm" for each person in it, x and y in fractions of the frame) to the
        /// client that logs in, until stopped.
        /// </summary>
        private static int Main(string[] args)
        {
            int port = DepthCameraStandIn.DefaultPort, frameMs = 100;
            string password = "", file = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--password": password = args[++i]; break;
                    case "--frame-ms": frameMs = int.Parse(args[++i]); break;
                    default: file = args[i]; break;
                }
            }
            if (file == null)
            {
                Console.Error.WriteLine("usage: DepthCamera3D.exe [--port N] [--password P] [--frame-ms N] tracks.txt");
                return 2;
            }
            using (var camera = new DepthCameraStandIn(password, TrackFrame.Parse(File.ReadAllLines(file)), port, TimeSpan.FromMilliseconds(frameMs)))
            {
                camera.Start();
                Console.WriteLine($"3D camera stand-in on 127.0.0.1:{port}");
                camera.Log += Console.WriteLine;
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
