/*
 * Defines the fixed player colours, maps them to display names, cycles through them, and sets the
 * transparency of every BasicEffect in a model. Colour comparisons ignore the caller's alpha by
 * forcing it to 255 first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ELECTRONZ
{
    public class GameColors
    {
        public static readonly Color Neutral = Color.Snow;
        public static readonly Color Red = Color.Red;
        public static readonly Color Green = Color.Green;
        public static readonly Color Blue = Color.Blue;
        public static readonly Color Gold = Color.Gold;

        public static string GetColorName(Color color)
        {
            // Forcing full opacity lets a faded colour still match its named colour; an unmatched
            // colour returns an empty string.
            Color c = new Color(color, (byte)255);
            if (c.Equals(GameColors.Neutral)) return "Snow";
            if (c.Equals(GameColors.Red)) return "Red";
            if (c.Equals(GameColors.Green)) return "Green";
            if (c.Equals(GameColors.Blue)) return "Blue";
            if (c.Equals(GameColors.Gold)) return "Gold";
            return "";
        }

        public static Color GetNextColor(Color color)
        {
            // Color is a struct, so setting A changes only this copy.
            color.A = 255;
            if (color.Equals(GameColors.Red)) return GameColors.Green;
            if (color.Equals(GameColors.Green)) return GameColors.Blue;
            if (color.Equals(GameColors.Blue)) return GameColors.Gold;

            // The cycle is Red, Green, Blue, Gold, back to Red, and any other colour, Neutral
            // included, also yields Red.
            return GameColors.Red;
        }

        public static void SetModelAlpha(Model model, float alpha)
        {
            if (model == null) return;
            // The foreach casts each mesh effect to BasicEffect.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                    effect.Alpha = alpha;
        }
    }
}
