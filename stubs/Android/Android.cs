// Stand-in for Xamarin.Android (Mono.Android): a device, so a plain stand-in. Activities are created
// and started by the stand-in phone; views are never drawn; external storage is a folder under the
// phone's data folder.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public static readonly string DirectoryDocuments = "Documents";

        /// <summary>
        /// Real Android returns the device's shared storage folder, but this stub returns a folder
        /// under the local application-data folder.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "sdcard", type));
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = path;
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.App
{
    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// The channel values are ignored here, while Android's Color keeps them.
        /// </summary>
        public Color(int r, int g, int b)
        {
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            (PaddingLeft, PaddingTop, PaddingRight) = (left, top, right);
        }

        public void SetBackgroundColor(Graphics.Color color)
        {
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];
    }
}

namespace Android.Widget
{
    public class LinearLayout : Views.ViewGroup
    {
    }

    public class ListView : Views.ViewGroup
    {
    }

    public class TextView : Views.View
    {
        public void SetTextColor(Graphics.Color color)
        {
        }
    }
}
