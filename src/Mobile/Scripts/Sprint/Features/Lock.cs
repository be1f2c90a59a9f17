/*
 * Inspector property attribute that carries an optional pin string, empty by default.
 */
using UnityEngine;
 
internal class LockAttribute : PropertyAttribute
{ 
    internal string Pin;
    internal LockAttribute()
    {
        Pin = string.Empty;
    }
    internal LockAttribute(string pin = "")
    {
        Pin = pin;
    }
}
