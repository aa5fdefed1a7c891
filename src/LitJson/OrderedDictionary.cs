/*
 * Supporting types for JSON object handling: an enumerator that exposes a sequence of string keys
 * and JsonData values through the non-generic IDictionaryEnumerator interface, and a metadata
 * struct describing a mapped type's element type, dictionary status and properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace LitJson
{
    internal class OrderedDictionaryEnumerator :
    IDictionaryEnumerator, IEnumerator
    {

        /// <summary>
        /// Every member reads or moves this wrapped enumerator, so its position is the only state.
        /// </summary>
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


        public object Current {
            // Boxes a new DictionaryEntry on each read, matching what non-generic dictionary
            // enumeration expects.
            get { return Entry; }
        }

        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator (IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }


        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            list_enumerator.Reset ();
        }
    }

    internal struct ObjectMetadata
    {
        private Type element_type;
        private bool is_dictionary;
        private IDictionary<string, PropertyMetadata> properties;

        public Type ElementType {
            get {
                // An unset element type reads as JsonData, so a default struct still reports a
                // usable type.
                if (element_type == null)
                    return typeof (JsonData);

                return element_type;
            }

            set { element_type = value; }
        }

        public bool IsDictionary {
            get { return is_dictionary; }
            set { is_dictionary = value; }
        }

        public IDictionary<string, PropertyMetadata> Properties {
            get { return properties; }
            set { properties = value; }
        }
    }
}
