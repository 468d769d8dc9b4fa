/*
 * Base class for effects whose Actor is kept in Object. Every hook is a virtual no-op, Apply and
 * FireEvent return true, and subclasses override the ones they need. Each instance gets a fresh
 * Guid when created. GetDescription returns the type's short name, or null when that name contains
 * '<'.
 */
using System;
using UnityEngine;

namespace QualeVel
{
    [Serializable]
    public class Effect
    {
        public Guid ID = Guid.NewGuid();

        public int nEffect = -1;

        public bool bForceDuration = false;

        public bool bUseScale = true;

        public string Image = "BaseAtlas1,Blank";

        public string Icon;

        public string Overlay;

        public Vector3 OverlayOffset = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// NonSerialized keeps the Actor reference out of binary serialization, so it is null after
        /// deserializing until set again.
        /// </summary>
        [NonSerialized]
        public Actor Object;

        public GameObject OverlayObject;

        public int Duration;


        public Effect() {}

        public String DisplayName
        {
            get
            {
                // The type name after the last '.', e.g. "QualeVel.Poisoned" gives "Poisoned".
                // With no '.', LastIndexOf gives -1, so the whole name is kept. Assignments are
                // ignored.
                return this.GetType().FullName.Substring(this.GetType().FullName.LastIndexOf('.') + 1);
            }
            set {}
        }

        public virtual String GetDescription()
        {
            if (this.DisplayName.Contains("<"))
            {
                return null;
            }
            return this.DisplayName;
        }

        public virtual void Tick()
        {
        }

        public virtual bool Apply(Actor Object)
        {
            return true;
        }

        public virtual void Remove(Actor Object)
        {
        }

        public virtual bool FireEvent(ActorEvent E)
        {
            return true;
        }

        public virtual void Register(Actor Object)
        {
        }

        public virtual void Unregister(Actor Object)
        {
        }
    }
}
