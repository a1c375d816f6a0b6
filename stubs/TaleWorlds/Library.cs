// Stand-in for the game's API (TaleWorlds.Library): the game's folder, on-screen messages (written
// to the console) and the plain maths that the module uses.
using System;
using System.Globalization;
using System.IO;

namespace TaleWorlds.Library
{
    public static class BasePath
    {
        private static string name;

        /// <summary>The game's folder, ending in '/'. Where the game does not set it: the current directory.</summary>
        public static string Name
        {
            get { return name ?? Directory.GetCurrentDirectory() + "/"; }
            set { name = value; }
        }
    }

    public struct Color
    {
        public float Red, Green, Blue, Alpha;

        /// <summary>Reads "#RRGGBBAA".</summary>
        public static Color ConvertStringToColor(string color)
        {
            Func<int, float> channel = i => int.Parse(color.Substring(1 + 2 * i, 2), NumberStyles.HexNumber) / 255f;
            return new Color { Red = channel(0), Green = channel(1), Blue = channel(2), Alpha = channel(3) };
        }
    }

    public class InformationMessage
    {
        public string Information { get; }
        public Color Color { get; }

        public InformationMessage(string information) : this(information, new Color { Red = 1f, Green = 1f, Blue = 1f, Alpha = 1f })
        {
        }

        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }
    }

    public static class InformationManager
    {
        /// <summary>The player's screen is the console here.</summary>
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }
    }

    public struct Vec3
    {
        public float x, y, z, w;

        public Vec3(float x, float y, float z, float w = -1f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        internal float DistanceTo(Vec3 other)
        {
            return (float)Math.Sqrt((x - other.x) * (x - other.x) + (y - other.y) * (y - other.y) + (z - other.z) * (z - other.z));
        }
    }

    public struct Mat3
    {
        public Vec3 s, f, u;

        public static Mat3 Identity
        {
            get { return new Mat3 { s = new Vec3(1f, 0f, 0f), f = new Vec3(0f, 1f, 0f), u = new Vec3(0f, 0f, 1f) }; }
        }
    }

    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public MatrixFrame(Mat3 rotation, Vec3 origin)
        {
            this.rotation = rotation;
            this.origin = origin;
        }

        /// <summary>The same frame with its origin raised by amount.</summary>
        public MatrixFrame Elevate(float amount)
        {
            origin.z += amount;
            return this;
        }
    }
}
