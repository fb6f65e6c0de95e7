// Stand-in for the Torque X engine: the resource manager that loads fonts and textures.
// Minimal in this pass: the blank placeholder fonts (glyph size from the number at the end of the name) are part 3.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace GarageGames.Torque.Core
{
    public partial class ResourceManager
    {
        static ResourceManager _instance = new ResourceManager();
        public static ResourceManager Instance { get { return _instance; } }

        readonly Dictionary<string, Resource<SpriteFont>> _fonts = new Dictionary<string, Resource<SpriteFont>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Font factory: the placeholder maker (part 3) sets it; without it a font resource holds null.</summary>
        public static Func<string, SpriteFont> FontMaker;

        public Resource<SpriteFont> LoadFont(string path)
        {
            lock (_fonts)
            {
                Resource<SpriteFont> r;
                if (path != null && _fonts.TryGetValue(path, out r) && r.Instance != null) return r;
                r = new Resource<SpriteFont>(FontMaker != null && path != null ? FontMaker(path) : null);
                if (path != null) _fonts[path] = r;
                return r;
            }
        }
    }
}
