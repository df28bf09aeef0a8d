using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib
{
    /// <summary>
    /// The library's resources, read once on first use from PSResource.xml beside the library's
    /// dll.
    /// </summary>
    public class PSResource
    {
        private const string FILE_NAME = "PSResource.xml";

        private PSResource(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            root_ = new ResControl(doc.DocumentElement, Path.GetDirectoryName(path));
        }

        public static PSResource Instance
        {
            get
            {
                if (instance_ == null)
                {
                    // CodeBase, not Location, so a shadow-copied dll still finds the file.
                    string dir = Path.GetDirectoryName(new Uri(typeof(PSResource).Assembly.CodeBase).LocalPath);
                    instance_ = new PSResource(Path.Combine(dir, FILE_NAME));
                }
                return instance_;
            }
        }

        public ResControl GetControl(string name)
        {
            return root_.GetSubControl(name);
        }

        #region member variables

        private static PSResource instance_;
        private ResControl root_;

        #endregion
    }

    /// <summary>
    /// One control of the resource file: its bounds, props, images and sub-controls. A name that
    /// isn't there throws KeyNotFoundException, except in TryGetImage.
    /// </summary>
    public class ResControl
    {
        public ResControl(XmlElement element, string baseDir)
        {
            Props = new ResProps();
            if (element.HasAttribute("bounds"))
            {
                Bounds = ResProps.Convert<Rectangle>(element.GetAttribute("bounds"));
            }

            foreach (XmlElement child in element.SelectNodes("*"))
            {
                string name = child.GetAttribute("name");
                switch (child.Name)
                {
                case "control":
                    subControls_.Add(name, new ResControl(child, baseDir));
                    break;
                case "image":
                    var image = new Bitmap(Path.Combine(baseDir, child.GetAttribute("file")));
                    images_.Add(name, new ImageElement(image, new Rectangle(Point.Empty, image.Size)));
                    break;
                case "prop":
                    Props.Add(name, child.GetAttribute("value"));
                    break;
                }
            }
        }

        public Rectangle Bounds { get; private set; }

        public ResProps Props { get; private set; }

        public ResControl GetSubControl(string name)
        {
            return subControls_[name];
        }

        public ImageElement GetImage(string name)
        {
            return images_[name];
        }

        /// <summary>
        /// Returns null when the control has no image of that name.
        /// </summary>
        public ImageElement TryGetImage(string name)
        {
            ImageElement image;
            images_.TryGetValue(name, out image);
            return image;
        }

        #region member variables

        private Dictionary<string, ResControl> subControls_ = new Dictionary<string, ResControl>();
        private Dictionary<string, ImageElement> images_ = new Dictionary<string, ImageElement>();

        #endregion
    }

    /// <summary>
    /// A control's props, kept as strings and parsed on first use by the framework's type
    /// converters with the invariant culture, so a panel's paint reuses the parsed font.
    /// </summary>
    public class ResProps
    {
        public PSFont GetFont(string name)
        {
            return new PSFont(get<Font>(name));
        }

        public Brush GetBrush(string name)
        {
            return new SolidBrush(get<Color>(name));
        }

        public Padding GetMargin(string name)
        {
            return get<Padding>(name);
        }

        public int GetInt(string name)
        {
            return get<int>(name);
        }

        public Size GetSize(string name)
        {
            return get<Size>(name);
        }

        public string GetString(string name)
        {
            return values_[name];
        }

        public Rectangle GetRect(string name)
        {
            return get<Rectangle>(name);
        }

        internal void Add(string name, string value)
        {
            values_.Add(name, value);
        }

        internal static T Convert<T>(string value)
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }

        private T get<T>(string name)
        {
            object value;
            if (!parsed_.TryGetValue(name, out value))
            {
                value = Convert<T>(values_[name]);
                parsed_.Add(name, value);
            }
            return (T)value;
        }

        #region member variables

        private Dictionary<string, string> values_ = new Dictionary<string, string>();
        private Dictionary<string, object> parsed_ = new Dictionary<string, object>();

        #endregion
    }

    /// <summary>
    /// A part of an image; Rect is that part's rectangle in Image.
    /// </summary>
    public class ImageElement
    {
        public ImageElement(Image image, Rectangle rect)
        {
            Image = image;
            Rect = rect;
        }

        public Image Image { get; private set; }

        public Rectangle Rect { get; private set; }
    }
}
