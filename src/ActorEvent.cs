/*
 * Carries a named event with a string-keyed bag of parameter objects, plus cancel and silent flags
 * that handlers can read or set. Constructors seed zero to two parameters. The getters return 0 or
 * null for an absent name instead of throwing, but the typed getters cast the stored object and so
 * throw when the type does not match. Copy gives a new event with the same flags and its own
 * dictionary holding the same parameter values.
 */
using System;
using System.Collections.Generic;

namespace QualeVel
{
    [Serializable]
    public class ActorEvent
    {
        public bool bCancelled;
        public bool bSilent;

        public string ID = "-";
        private Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public ActorEvent(string _ID)
        {
            ID = _ID;
        }
        public ActorEvent(string _ID, string ParameterName, object Parameter)
        {
            ID = _ID;
            Parameters.Add(ParameterName, Parameter);
        }
        /// <summary>
        /// Add throws if both names are equal, since the dictionary rejects duplicate keys.
        /// </summary>
        public ActorEvent(string _ID, string ParameterName, object Parameter, string ParameterName2, object Parameter2)
        {
            ID = _ID;
            Parameters.Add(ParameterName, Parameter);
            Parameters.Add(ParameterName2, Parameter2);
        }

        public static ActorEvent New(string s)
        {
            return new ActorEvent(s);
        }

        public bool HasParameter(string Name)
        {
            if (Parameters.ContainsKey(Name))
            {
                return true;
            }
            return false;
        }

        public int GetIntParameter(String Name)
        {
            object O = null;
            if (!Parameters.TryGetValue(Name, out O)) { return 0; }
            // An absent name gives 0, but a value that is not a boxed int makes this cast throw.
            return (int)O;
        }

        public object GetParameter(String Name)
        {
            object O = null;
            if (!Parameters.TryGetValue(Name, out O)) { return null; }
            return O;
        }

        public T GetParameter<T>(string s)
        {
            return (T)GetParameter(s);
        }

        public void SetParameter(String Name, Object Value)
        {
            Parameters[Name] = Value;
        }

        /// <summary>
        /// Same result as SetParameter, since the indexer both adds and overwrites.
        /// </summary>
        public void AddParameter(String Name, Object Value)
        {
            if (Parameters.ContainsKey(Name))
            {
                Parameters[Name] = Value;
            }
            else
            {
                Parameters.Add(Name, Value);
            }
        }

        public ActorEvent Copy()
        {
            ActorEvent Copy = new ActorEvent(this.ID);
            Copy.bCancelled = bCancelled;
            Copy.bSilent = bSilent;
            foreach (String s in Parameters.Keys)
            {
                Copy.Parameters.Add(s, Parameters[s]);
            }
            return Copy;
        }
    }
}
