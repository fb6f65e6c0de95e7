// Stand-in for the Torque X engine: materials (named, texture file, blending) and the bloom post processor.
// Nothing is drawn, so these only hold their settings.
using System;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.Materials
{
    public partial class RenderMaterial
    {
        public string Name { get; set; }
    }

    public partial class SimpleMaterial : RenderMaterial
    {
        public bool IsColorBlended { get; set; }
    }

    public partial class PostProcessor
    {
        /// <summary>
        /// Empty in this stub, whereas Torque X's post processor creates its render targets for the
        /// given width and height here.
        /// </summary>
        public virtual void Setup(int width, int height) { }
        public virtual void Cleanup() { }
    }

    public partial class BloomPostProcessor : PostProcessor
    {
        public partial class ExtractMaterialSettings { public float BloomThreshold { get; set; } }
        public partial class BlurMaterialSettings
        {
            public bool IsTranslucent { get; set; }
            public Vector2 Size { get; set; }
            public float BlurAmount { get; set; }
        }
        public partial class CombineMaterialSettings
        {
            public float BaseIntensity { get; set; }
            public float BloomIntensity { get; set; }
            public float BaseSaturation { get; set; }
            public float BloomSaturation { get; set; }
        }

        public ExtractMaterialSettings ExtractMaterial { get; } = new ExtractMaterialSettings();
        public BlurMaterialSettings BlurMaterial { get; } = new BlurMaterialSettings();
        public CombineMaterialSettings CombineMaterial { get; } = new CombineMaterialSettings();
    }
}
