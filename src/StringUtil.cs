using System;

/// <summary>
/// Util of strings delimited with single char
/// </summary>
public class StringUtil
{
    /// <summary>
    /// Delimiter char
    /// </summary>
    private char m_delimiter = ',';

    /// <summary>
    /// Convert a string to a string array with delimiter
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string[] GetItemList(string str)
    {
        string[] strArray = null;
        // Returns null, not an empty array, when str is null or empty.
        if (!String.IsNullOrEmpty(str))
        {
            strArray = str.Split(m_delimiter);
        }
        return strArray;
    }

    /// <summary>
    /// Get an item string at the index
    /// </summary>
    /// <param name="str"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetItemInfo(string str, int index)
    {
        string itemInfo = String.Empty;
        if (!String.IsNullOrEmpty(str))
        {
            string[] strArray = str.Split(m_delimiter);
            // Returns an empty string when index is past the last item.
            if (strArray.Length > index)
            {
                itemInfo = strArray[index];
            }
        }
        return itemInfo;
    }

    /// <summary>
    /// Get the count of item contains in a string
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public int GetItemCount(string str)
    {
        int itemCount = 0;
        if (!String.IsNullOrEmpty(str))
        {
            string[] strArray = str.Split(m_delimiter);
            // Empty items count too, so "a,,b" and "a,b," both give 3.
            itemCount = strArray.Length;
        }
        return itemCount;
    }

    /// <summary>
    /// Get the index of a sub string in a string, no existence is -1
    /// </summary>
    /// <param name="str"></param>
    /// <param name="substr"></param>
    /// <returns></returns>
    public int GetItemIndex(string str, string substr)
    {
        int itemIndex = -1;
        if (!String.IsNullOrEmpty(str))
        {
            string[] strArray = str.Split(m_delimiter);
            int index = 0;
            foreach (string p in strArray)
            {
                // No break, so when an item repeats, the last matching position is returned.
                if (p == substr)
                {
                    itemIndex = index;
                }
                index++;
            }
        }
        return itemIndex;
    }

    /// <summary>
    /// Join Two item info with delimiter
    /// </summary>
    /// <param name="str"></param>
    /// <param name="substr"></param>
    /// <returns></returns>
    public string JoinInfo(string str, string substr)
    {
        string itemInfo = str;
        if (String.IsNullOrEmpty(itemInfo))
        {
            itemInfo = substr;
        }
        else if (GetItemIndex(itemInfo, substr) < 0 && !substr.Equals("unknown"))
        {
            itemInfo = itemInfo + m_delimiter + substr;
        }

        return itemInfo;
    }

    /// <summary>
    /// Append a sub string to the string at a specified position
    /// </summary>
    /// <param name="str"></param>
    /// <param name="substr"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public string InsertAtPos(string str, string substr, int index)
    {
        string itemInfo = str;
        if (String.IsNullOrEmpty(itemInfo))
        {
            itemInfo = substr;
        }
        else
        {
            string[] strArray = str.Split(m_delimiter);
            // An existing index is overwritten, and the items are rejoined with commas.
            if (index < strArray.Length)
            {
                strArray[index] = substr;
                itemInfo = string.Empty;
                for (int i = 0; i < strArray.Length; i++)
                {
                    itemInfo = itemInfo + strArray[i];
                    if (i < strArray.Length - 1)
                    {
                        itemInfo = itemInfo + "," ;
                    }
                }
            }
            else
            {
                // Pads with empty items so substr lands at index; for example "a,b" with index 3
                // gives "a,b,,x".
                for (int i = strArray.Length; i <= index; i++)
                {
                    itemInfo = itemInfo + ",";
                }
                itemInfo = itemInfo + substr;
            }
        }
        return itemInfo;
    }
}
