// Stand-in for the Torque X engine: the resource manager that loads fonts. The fonts are missing art, so each font
// is a blank placeholder whose glyphs are as high as the number at the end of its name (BankGothic12: 12 pixels,
// 8 wide; 12 when the name ends in no number), so that text can be measured. Also maps the game's paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.XNA;

namespace GarageGames.Torque.Core
{
    public partial class ResourceManager
    {
        static ResourceManager _instance = new ResourceManager();
        public static ResourceManager Instance { get { return _instance; } }

        readonly Dictionary<string, Resource<SpriteFont>> _fonts = new Dictionary<string, Resource<SpriteFont>>(StringComparer.OrdinalIgnoreCase);
        static Texture2D _blank;

        /// <summary>The font of that path; its Instance is made once the game's graphics device exists.</summary>
        public Resource<SpriteFont> LoadFont(string path)
        {
            lock (_fonts)
            {
                Resource<SpriteFont> r;
                if (!_fonts.TryGetValue(path, out r))
                    _fonts[path] = r = new Resource<SpriteFont>(() => _MakeFont(path));
                return r;
            }
        }

        static SpriteFont _MakeFont(string path)
        {
            GraphicsDevice device = TorqueGame.Current != null ? TorqueGame.Current.GraphicsDevice : null;
            if (device == null) return null;
            lock (_instance._fonts)
                if (_blank == null || _blank.GraphicsDevice != device)
                    _blank = new Texture2D(device, 1, 1);
            Match m = Regex.Match(Path.GetFileNameWithoutExtension(MapPath(path)), @"(\d+)$");
            int height = m.Success ? int.Parse(m.Groups[1].Value) : 12, width = (height * 2 + 2) / 3;
            List<Rectangle> glyphs = new List<Rectangle>();
            List<char> chars = new List<char>();
            List<Vector3> kerning = new List<Vector3>();
            for (char c = ' '; c <= '~'; c++)
            {
                chars.Add(c);
                glyphs.Add(new Rectangle(0, 0, width, height));
                kerning.Add(new Vector3(0, width, 0));
            }
            return new SpriteFont(_blank, glyphs, new List<Rectangle>(glyphs), chars, height, 0f, kerning, '?');
        }

        /// <summary>The game's backslash path with this system's separator, found from the working folder or else
        /// from the program's folder.</summary>
        internal static string MapPath(string path)
        {
            string p = path.Replace('\\', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(p) || File.Exists(p) || Directory.Exists(p)) return p;
            string beside = Path.Combine(AppContext.BaseDirectory, p);
            return File.Exists(beside) ? beside : p;
        }
    }
}
