// Stand-in for the XNA Framework 3.1's shaders and models: effect parameters keep what SetValue
// gives them, and a sprite or mesh drawn while a pass is begun is written down with them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics {
    public class EffectPool { }

    public class EffectParameter {
        internal object Value;
        public void SetValue(float value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(bool value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector4[] value) { Value = value; }

        public override string ToString() {
            if (Value is float) return Display.Number((float)Value);
            if (Value is Vector2) return Display.Numbers(((Vector2)Value).X, ((Vector2)Value).Y);
            if (Value is Vector4[]) return string.Join(";", ((Vector4[])Value).Select(v => Display.Numbers(v.X, v.Y, v.Z, v.W)));
            return Convert.ToString(Value);
        }
    }

    /// <summary>Makes a parameter on first use by name; lists them in that order.</summary>
    public class EffectParameterCollection {
        private readonly List<KeyValuePair<string, EffectParameter>> parameters = new List<KeyValuePair<string, EffectParameter>>();
        /// <summary>
        /// A name not yet used adds a new parameter here, while XNA's collection gives null for an
        /// unknown name.
        /// </summary>
        public EffectParameter this[string name] {
            get {
                foreach (KeyValuePair<string, EffectParameter> pair in parameters)
                    if (pair.Key == name) return pair.Value;
                EffectParameter parameter = new EffectParameter();
                parameters.Add(new KeyValuePair<string, EffectParameter>(name, parameter));
                return parameter;
            }
        }
        public override string ToString() { return string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)); }
    }

    public class EffectPass {
        private readonly Effect effect;
        internal EffectPass(Effect effect) { this.effect = effect; }
        /// <summary>
        /// This only records the effect so that SpriteBatch can write it into its sprite lines; no
        /// shader state is set, unlike in XNA.
        /// </summary>
        public void Begin() { Display.ActiveEffect = effect; }
        public void End() { Display.ActiveEffect = null; }
    }

    public class EffectTechnique {
        internal EffectTechnique(Effect effect) { Passes = new[] { new EffectPass(effect) }; }
        public EffectPass[] Passes { get; private set; }
    }

    public class Effect {
        internal Effect() { CurrentTechnique = new EffectTechnique(this); }
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechnique CurrentTechnique { get; private set; }
        public void Begin() { }
        public void End() { }
    }

    public class BasicEffect : Effect {
        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool) { }
        public Matrix World = Matrix.Identity, View = Matrix.Identity, Projection = Matrix.Identity;
        public Vector3 DiffuseColor = new Vector3(1, 1, 1);
        public float Alpha = 1;
        public bool PreferPerPixelLighting;
        /// <summary>
        /// This does nothing here; in XNA it sets up the default three-light rig.
        /// </summary>
        public void EnableDefaultLighting() { }
    }

    public class ModelMesh {
        private readonly string model;
        internal ModelMesh(string model, string name) {
            this.model = model;
            Name = name;
            Effects = new Effect[] { new BasicEffect(null, null) };
        }
        public string Name { get; private set; }
        public Effect[] Effects { get; private set; }
        public void Draw() {
            foreach (BasicEffect effect in Effects) {
                Vector3 at = effect.World.Translation, colour = effect.DiffuseColor;
                Display.Add("mesh " + model + "/" + Name + " at " + Display.Numbers(at.X, at.Y, at.Z) + " colour "
                            + Display.Numbers(colour.X, colour.Y, colour.Z) + " alpha " + Display.Number(effect.Alpha));
            }
        }
    }

    public class Model {
        internal Model(string name, IEnumerable<string> meshNames) {
            Meshes = meshNames.Select(mesh => new ModelMesh(name, mesh)).ToArray();
        }
        public ModelMesh[] Meshes { get; private set; }
    }
}
