/*
 * Same three-turn lifetime as Ragecrow but counting on Brain.Scary, and it shows the remaining
 * turns as a small text bone on the actor. The text is created on ObjectCreated and rewritten at
 * each player BeforeBeginTurn. It reads 3, then 2, then 1, and the actor is destroyed when Tick
 * reaches 0.
 */
using System;
using UnityEngine;

namespace QualeVel.Parts
{
    public class Scarecrow : IPart
    {
        public int Tick = 3;
        public override void Register(Actor Object)
        {
            Player.RegisterPartEvent(this, "BeforeBeginTurn");
            Object.RegisterPartEvent(this, "ObjectCreated");
            Object.RegisterPartEvent(this, "Destroyed");
        }

        public override void Unregister(Actor Object)
        {
            Player.UnregisterPartEvent(this, "BeforeBeginTurn");
        }

        public override bool FireEvent(ActorEvent E)
        {
            if (E.ID == "ObjectCreated")
            {
                ParentObject.pPhysics.Skeleton.AddNamedBone("EffectText", AssetManager.TinyFontInstance, true).Offset = new Vector3(12f, 62f, -102f);
                ParentObject.pPhysics.Skeleton.NamedBones["EffectText"].BoneObject.GetComponent<exSpriteFont>().text = Tick.ToString();
                ParentObject.pPhysics.Skeleton.NamedBones["EffectText"].BoneObject.GetComponent<exSpriteFont>().ppfScale = new Vector2(0.9f, 0.9f);
                Brain.Scary += 1;
                return true;
            }
            if (E.ID == "Destroyed")
            {
                Brain.Scary -= 1;
                return true;
            }
            if (E.ID == "BeforeBeginTurn")
            {
                Tick--;
                // The actor is also destroyed early when the text bone's object or its font
                // component has gone, so the else branch only writes to a label that exists.
                if (Tick <= 0 || ParentObject.pPhysics.Skeleton.NamedBones["EffectText"].BoneObject == null || ParentObject.pPhysics.Skeleton.NamedBones["EffectText"].BoneObject.GetComponent<exSpriteFont>() == null)
                {
                    Player.UnregisterPartEvent(this, "BeforeBeginTurn");
                    ParentObject.Destroy();
                }
                else
                {
                    ParentObject.pPhysics.Skeleton.NamedBones["EffectText"].BoneObject.GetComponent<exSpriteFont>().text = Tick.ToString();
                }
            }
            return true;
        }
    }
}
