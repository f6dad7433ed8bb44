/*
 * Searches nested CBOR maps depth-first and returns the value of the first text-string key equal
 * to the wanted name, or null if no level has it.
 */
using PeterO.Cbor;
using System;
using System.Collections.Generic;

namespace CovidPassportDecoder
{
    [CLSCompliant(true)]
    public static class CBORObjectExtensions
    {

        // Deep search for key within root node of CBORObject type.
        public static CBORObject Find(CBORObject source, string key)
        {

            foreach (KeyValuePair<CBORObject, CBORObject> item in source.Entries)
            {

                // A match at the current level wins before any deeper search. Only map values are
                // searched further, so keys nested inside arrays are never found.
                if (item.Key.Type == CBORType.TextString && item.Key.AsString() == key)
                {
                    return item.Value;
                }
                else if (item.Value.Type == CBORType.Map)
                {

                    CBORObject obj = Find(item.Value, key);
                    if (obj != null)
                    {
                        return obj;
                    }
                }
            }

            return null;

        }

    }
}
