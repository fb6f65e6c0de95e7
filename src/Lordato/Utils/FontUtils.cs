/*
 * Chooses the largest BankGothic point size whose rendering of a sample string fits a target box.
 * The first call to either getBestFont overload loads every size from 8 to 50 into a dictionary
 * keyed by point size, and later calls reuse it. Both overloads walk sizes upward from 9 and stop
 * at the first one that overflows, returning the size just below it. Results therefore run from 8
 * to 50 and assume text grows with point size.
 */
using System.Collections.Generic;
using Lordato.Globals;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lordato.Utils
{
    public class FontUtils
    {
        /// <summary>
        /// Set only at the end of init, so the fonts load once, on the first getBestFont call.
        /// </summary>
        private static bool hasInit = false;
        /// <summary>
        /// Holds 43 entries with keys 8 through 50. Each key is also the number appended to the
        /// asset name.
        /// </summary>
        private static Dictionary<int, Resource<SpriteFont>> fontDictionary = new Dictionary<int, Resource<SpriteFont>>();


        /// <summary>
        /// Width-only version. If sizes up to 19 fit within targetSizeX and 20 is wider, it returns
        /// 19. If even 9 is too wide it returns 8 without measuring 8, so the result may still
        /// overflow.
        /// </summary>
        public static int getBestFont(float targetSizeX, string LongestString)
        {
            if ( !hasInit )
                init();

            // Starting at 9 keeps i - 1 at or above 8, a key that init always adds.
            for (int i = 9; i < 51; i++ )
            {
                SpriteFont currFont = fontDictionary[i].Instance;
                if (currFont.MeasureString(LongestString).X > targetSizeX)
                {
                    return i - 1;
                }
            }

            // Reached only when size 50 still fits.
            return 50;
        }

        /// <summary>
        /// Works like the width-only overload, but a size also fails when its height exceeds
        /// targetSize.Y. For a 200 by 30 box, if size 24 measures 180 wide but 31 tall, it returns
        /// 23.
        /// </summary>
        public static int getBestFont(Vector2 targetSize, string LongestString)
        {
            if (!hasInit)
                init();

            for (int i = 9; i < 51; i++)
            {
                Resource<SpriteFont> currResource = fontDictionary[i];
                if (currResource.Instance.MeasureString(LongestString).X > targetSize.X)
                {
                    return i - 1;
                }
                else if (fontDictionary[i].Instance.MeasureString(LongestString).Y > targetSize.Y)
                {
                    return i - 1;
                }
            }

            return 50;
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so this relies on the hasInit checks in
        /// both callers to run only once.
        /// </summary>
        private static void init()
        {
            fontDictionary.Add(8, ResourceManager.Instance.LoadFont("data\\font\\BankGothic8"));
            fontDictionary.Add(9, ResourceManager.Instance.LoadFont("data\\font\\BankGothic9"));
            fontDictionary.Add(10, ResourceManager.Instance.LoadFont("data\\font\\BankGothic10"));
            fontDictionary.Add(11, ResourceManager.Instance.LoadFont("data\\font\\BankGothic11"));
            fontDictionary.Add(12, ResourceManager.Instance.LoadFont("data\\font\\BankGothic12"));
            fontDictionary.Add(13, ResourceManager.Instance.LoadFont("data\\font\\BankGothic13"));
            fontDictionary.Add(14, ResourceManager.Instance.LoadFont("data\\font\\BankGothic14"));
            fontDictionary.Add(15, ResourceManager.Instance.LoadFont("data\\font\\BankGothic15"));
            fontDictionary.Add(16, ResourceManager.Instance.LoadFont("data\\font\\BankGothic16"));
            fontDictionary.Add(17, ResourceManager.Instance.LoadFont("data\\font\\BankGothic17"));
            fontDictionary.Add(18, ResourceManager.Instance.LoadFont("data\\font\\BankGothic18"));
            fontDictionary.Add(19, ResourceManager.Instance.LoadFont("data\\font\\BankGothic19"));
            fontDictionary.Add(20, ResourceManager.Instance.LoadFont("data\\font\\BankGothic20"));
            fontDictionary.Add(21, ResourceManager.Instance.LoadFont("data\\font\\BankGothic21"));
            fontDictionary.Add(22, ResourceManager.Instance.LoadFont("data\\font\\BankGothic22"));
            fontDictionary.Add(23, ResourceManager.Instance.LoadFont("data\\font\\BankGothic23"));
            fontDictionary.Add(24, ResourceManager.Instance.LoadFont("data\\font\\BankGothic24"));
            fontDictionary.Add(25, ResourceManager.Instance.LoadFont("data\\font\\BankGothic25"));
            fontDictionary.Add(26, ResourceManager.Instance.LoadFont("data\\font\\BankGothic26"));
            fontDictionary.Add(27, ResourceManager.Instance.LoadFont("data\\font\\BankGothic27"));
            fontDictionary.Add(28, ResourceManager.Instance.LoadFont("data\\font\\BankGothic28"));
            fontDictionary.Add(29, ResourceManager.Instance.LoadFont("data\\font\\BankGothic29"));
            fontDictionary.Add(30, ResourceManager.Instance.LoadFont("data\\font\\BankGothic30"));
            fontDictionary.Add(31, ResourceManager.Instance.LoadFont("data\\font\\BankGothic31"));
            fontDictionary.Add(32, ResourceManager.Instance.LoadFont("data\\font\\BankGothic32"));
            fontDictionary.Add(33, ResourceManager.Instance.LoadFont("data\\font\\BankGothic33"));
            fontDictionary.Add(34, ResourceManager.Instance.LoadFont("data\\font\\BankGothic34"));
            fontDictionary.Add(35, ResourceManager.Instance.LoadFont("data\\font\\BankGothic35"));
            fontDictionary.Add(36, ResourceManager.Instance.LoadFont("data\\font\\BankGothic36"));
            fontDictionary.Add(37, ResourceManager.Instance.LoadFont("data\\font\\BankGothic37"));
            fontDictionary.Add(38, ResourceManager.Instance.LoadFont("data\\font\\BankGothic38"));
            fontDictionary.Add(39, ResourceManager.Instance.LoadFont("data\\font\\BankGothic39"));
            fontDictionary.Add(40, ResourceManager.Instance.LoadFont("data\\font\\BankGothic40"));
            fontDictionary.Add(41, ResourceManager.Instance.LoadFont("data\\font\\BankGothic41"));
            fontDictionary.Add(42, ResourceManager.Instance.LoadFont("data\\font\\BankGothic42"));
            fontDictionary.Add(43, ResourceManager.Instance.LoadFont("data\\font\\BankGothic43"));
            fontDictionary.Add(44, ResourceManager.Instance.LoadFont("data\\font\\BankGothic44"));
            fontDictionary.Add(45, ResourceManager.Instance.LoadFont("data\\font\\BankGothic45"));
            fontDictionary.Add(46, ResourceManager.Instance.LoadFont("data\\font\\BankGothic46"));
            fontDictionary.Add(47, ResourceManager.Instance.LoadFont("data\\font\\BankGothic47"));
            fontDictionary.Add(48, ResourceManager.Instance.LoadFont("data\\font\\BankGothic48"));
            fontDictionary.Add(49, ResourceManager.Instance.LoadFont("data\\font\\BankGothic49"));
            fontDictionary.Add(50, ResourceManager.Instance.LoadFont("data\\font\\BankGothic50"));

            // Set last, after all 43 loads have returned.
            hasInit = true;
        }
    }
}
