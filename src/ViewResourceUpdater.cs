/*
 * Keeps a number label in step with a resource amount, counting upward in steps instead of
 * jumping. The value -999 marks "not read yet": the first reading shows at once, and later
 * readings are rechecked every 0.05 seconds. Rises are walked up with a growing step, while falls
 * show at once. With GenericControl set, it shows whatever ResourceAmount was given from outside,
 * and DoUpdate lets other code force one pass.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewResourceUpdater : MonoBehaviour
    {
        public string ResourceString;
        /// <summary>
        /// The value -999 marks both the amount and the displayed value as unread.
        /// </summary>
        public int ResourceAmount = -999;
        public int LastValue = -999;
        public int TickRate = 1;

        float UpdateDelay = 0;

        public bool GenericControl = false;

        public void DoUpdate()
        {
            Update();
        }

        void Update()
        {
            // Without a resource name, nothing is read or shown.
            if (string.IsNullOrEmpty(ResourceString) == true)
            {
                Debug.LogWarning("Hrm");
                return;
            }

            int NewAmount = 0;

            if (GenericControl == true)
            {
                this.GetComponent<exSpriteFont>().text = ResourceAmount.ToString();
                return;
            }

            if (ResourceAmount == -999)
            {
                ResourceAmount = Rules.GetResource(ResourceString);

                this.GetComponent<exSpriteFont>().text = ResourceAmount.ToString();
                LastValue = ResourceAmount;
                return;
            }

            // The delay counts down by frame time, so checks happen at most every 0.05 seconds.
            UpdateDelay -= Time.deltaTime;
           
            if (UpdateDelay > 0)
            {
                return;
            }

            UpdateDelay = 0.05f;

            // The Workers readout uses the town size instead of a stored resource.
            if (ResourceString == "Workers")
            {
                ResourceAmount = Rules.TownSize;
            }
            else
            {
                ResourceAmount = Rules.GetResource(ResourceString);
            }

            
            if (ResourceAmount == -999)
            {
                return;
            }

            if (LastValue != ResourceAmount)
            {
                if (LastValue < ResourceAmount)
                {
                    // The step only grows until the target is reached, then resets to 1. For
                    // example, going from 0 to 1200 sets the step to 500 and shows 500, 1000, then
                    // 1200; a gap of 150 sets 200, which lands on 150 at once.
                    if (ResourceAmount - LastValue >= 10000)
                    {
                        TickRate = 5000;
                    }
                    else if (ResourceAmount - LastValue >= 1000)
                    {
                        if (TickRate < 500) TickRate = 500;
                    }
                    else if (ResourceAmount - LastValue >= 100)
                    {
                        if (TickRate < 200) TickRate = 200;
                    }
                    else if (TickRate < 5)
                    {
                        TickRate = 5;
                    }

                    if (LastValue + TickRate >= ResourceAmount)
                    {
                        NewAmount = ResourceAmount;
                        TickRate = 1;
                    }
                    else
                    {
                        NewAmount = LastValue + TickRate;
                    }

                    // Each upward step of gold plays a coin sound, so a long count plays it
                    // repeatedly.
                    if (ResourceString == "Gold")
                    {
                        SoundManager.PlaySound("Coin_3", false, 0.1f, 0, -0.2f);
                    }
                }
                else
                {
                    // Decreases are shown straight away, without stepping.
                    NewAmount = ResourceAmount;
                }

                this.GetComponent<exSpriteFont>().text = NewAmount.ToString();
                LastValue = NewAmount;
            }
        }
    }
}
