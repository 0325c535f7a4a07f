/*
 * Attribute holding one string key, set by the constructor and readable or writable through Key.
 */
using System;

class ServerMessageAttribute : Attribute
{
    private string localizationKey;

    public ServerMessageAttribute(string key)
    {
        this.Key = key;
    }

    public string Key
    {
        get
        {
            return localizationKey;
        }
        set
        {
            localizationKey = value;
        }
    }
}
