/*
 * Records an item that becomes ready at a stored time, along with two strings, and saves them in a
 * save object under three fixed keys. Whether it is ready is worked out from the local clock on
 * each call, and Load sets every field, using defaults when no ready time was stored.
 */
using System;

public class PendingItem : ISaveable
{
    private static readonly string SaveTagReadyTime             = "ReadyTime";
    private static readonly string SaveTagItem                  = "Item";
    private static readonly string SaveTagData                  = "Data";

    private DateTime _readyTimeStamp;
    private string _item;
    private string _data;

    public PendingItem() { }

    public PendingItem(DateTime readyTime, string item, string data)
    {
        _readyTimeStamp = readyTime;
        _item = item;
        _data = data;
    }

    public DateTime ReadyTime
    {
        get
        {
            return _readyTimeStamp;
        }
        set
        {
            this._readyTimeStamp = value;
        }
    }

    public string Item
    {
        get
        {
            return _item;
        }
        set
        {
            this._item = value;
        }
    }

    public string Data
    {
        get
        {
            return _data;
        }
        set
        {
            this._data = value;
        }
    }

    public TimeSpan RemaningTime()
    {
        return ReadyTime - System.DateTime.Now;
    }

    /// <summary>
    /// A remaining time of zero counts as ready, so an item due at 10:00:00 is ready at exactly
    /// 10:00:00.
    /// </summary>
    public bool IsReady()
    {
        return RemaningTime().TotalSeconds <= 0;
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        // The date and time are joined with a space so that Load can parse them back as one
        // string.
        saveObject[SaveTagReadyTime] = ReadyTime.ToShortDateString() + " " + ReadyTime.ToShortTimeString();

        saveObject[SaveTagItem] = Item;

        saveObject[SaveTagData] = Data;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        // check if save object is not empty
        string readyTime = saveObject[SaveTagReadyTime];

        if (string.IsNullOrEmpty(readyTime) == false)
        {
            ReadyTime = DateTime.Parse(readyTime);

            Item = saveObject[SaveTagItem];

            Data = saveObject[SaveTagData];
        }
        else
        {
            // With no stored time, the item is due one day from now, so IsReady stays false until
            // then.
            ReadyTime = DateTime.Now.AddDays(1);

            Item = string.Empty;

            Data = string.Empty;
        }
    }
}
