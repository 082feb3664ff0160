// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: Transform (position, rotation, scale and
// the parent/child hierarchy).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        /// <summary>
        /// Here the lossy scale is the parent's lossy scale times the local scale, axis by axis,
        /// with rotation ignored. Unity instead derives lossyScale from the world matrix, so the
        /// two differ under a rotated, unevenly scaled parent.
        /// </summary>
        internal Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => lp = par is null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// Reparenting keeps the world position, rotation and scale.
        public Transform parent
        {
            get => par;
            set
            {
                if (ReferenceEquals(value, par)) return;
                for (var k = value; !(k is null); k = k.par) if (ReferenceEquals(k, this)) return;
                Vector3 wp = position, wsc = lossyScale;
                Quaternion wr = rotation;
                Attach(value);
                position = wp; rotation = wr;
                if (!(value is null)) { var s = value.lossyScale; wsc = new Vector3(Div(wsc.x, s.x), Div(wsc.y, s.y), Div(wsc.z, s.z)); }
                ls = wsc;
                Engine.Refresh(gameObject);
            }
        }

        internal void Attach(Transform p)
        {
            par?.kids.RemoveAll(k => ReferenceEquals(k, this));
            par = p;
            p?.kids.Add(this);
        }
        internal void Detach() => Attach(null);

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return par is null ? v : par.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((par is null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        /// Moves along the object's own axes.
        public void Translate(Vector3 v) { position += rotation * v; }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        /// A direct child by name (inactive ones too); "a/b" walks down.
        public Transform Find(string name)
        {
            var cur = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var k in cur.kids) if (k.gameObject.name == part) { next = k; break; }
                if (next is null) return null;
                cur = next;
            }
            return cur;
        }
    }
}
