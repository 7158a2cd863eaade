/*
 * Keeps two lists of strings addressed by integer ids: a system table that Load fills from a
 * tab-separated file in a jar, and a user table that Regist fills at runtime, grouped by the tag
 * last passed to SetTag. User ids are offset by USERHEAD, so Get can tell the two tables apart by
 * the id's value alone. Clear drops only the current tag's user entries. Serialize and Deserialize
 * save and rebuild the user table with each entry's slot index, so ids written out resolve to the
 * same text after a restore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
namespace bririlin
{
namespace unity
{
namespace ui
{
public static class TextTable
{
    /// <summary>
    /// Indexed by id; ids missing from the file leave null slots.
    /// </summary>
    private static List<TextData> systemTable_ = new List<TextData>();

    /// <summary>
    /// An entry's slot index always equals its id_; null slots are freed ones that Regist reuses.
    /// </summary>
    private static List<TextData> userTable_ = new List<TextData>();

    /// <summary>
    /// Current group for Regist and Clear; it starts as the empty string.
    /// </summary>
    private static string tag_ = string.Empty;

    private static string file_;

    class TextData
    {
        public int id_;

        public string tag_;

        public string text_;
    }

    /// <summary>
    /// Offset that separates user ids from system ids: user slot 3 is handed out as 1000003, and
    /// Get subtracts the offset again.
    /// </summary>
    private const int USERHEAD = 1000000;

    public static void SetTag(string tag)
    {
        tag_ = tag;
    }

    /// <summary>
    /// Returns the existing id when the same text is already registered under the current tag.
    /// Otherwise the text goes into the lowest null slot, or a new slot at the end. Equal text
    /// under different tags gets separate slots.
    /// </summary>
    public static int Regist(string text)
    {
        // Records the lowest free slot during the same scan that looks for a match, so reuse needs
        // no second pass.
        int newid = -1;
        for(int idx = 0;idx < userTable_.Count;idx++)
        {
            TextData data_ = userTable_[idx];
            if(data_ == null)
            {
                if(newid == -1)
                {
                    newid = idx;
                }
                continue;
            }
            if(data_.tag_ == tag_)
            {
                if(data_.text_ == text)
                {
                    return USERHEAD + data_.id_;
                }
            }
        }
        if(newid == -1)
        {
            // No free slot was found, so the list grows by one to give the assignment below a
            // valid index.
            userTable_.Add(null);
            newid = userTable_.Count - 1;
        }
        TextData data = new TextData();
        data.id_ = newid;
        data.tag_ = tag_;
        data.text_ = text;
        userTable_[data.id_] = data;

        return USERHEAD + data.id_;
    }

    public static string Get(int id)
    {
        // Any id below USERHEAD, negative ones included, goes to the system table; an out-of-range
        // id or an empty slot yields null rather than an exception.
        if(id < USERHEAD)
        {
            if(id < 0 || systemTable_.Count <= id || systemTable_[id] == null)
            {
                return null;
            }
            return systemTable_[id].text_;
        }
        else
        {
            id -= USERHEAD;
            if(id < 0 || userTable_.Count <= id || userTable_[id] == null)
            {
                return null;
            }
            return userTable_[id].text_;
        }
    }

    /// <summary>
    /// Nulls matching entries but never shrinks the list, so other tags' ids stay valid and Regist
    /// can reuse the freed slots.
    /// </summary>
    public static void Clear()
    {
        for(int idx = userTable_.Count - 1;idx >= 0;idx--)
        {
            if(userTable_[idx] != null && userTable_[idx].tag_ == tag_)
            {
                userTable_[idx] = null;
            }
        }
    }

    /// <summary>
    /// Each line is read as id, tab, tag, tab, text, and literal backslash-n sequences in tag and
    /// text become newlines. A line that fails to parse, for example one without a tab (IndexOf
    /// gives -1, so Substring throws) or with a non-numeric id, is skipped by the catch.
    /// </summary>
    public static void Load(bririlin.unity.util.JarInflater jar)
    {
        // Emptied first, so a jar without the file leaves an empty system table.
        systemTable_.Clear();
        file_ = "strtbl.txt";
        if(jar.Exist(file_) == true)
        {
            string[] lines = Encoding.UTF8.GetString(jar.GetData(file_)).Split('\n');
            foreach(string line in lines)
            {
                try
                {
                    TextData data = new TextData();
                    int start = 0;
                    int index = line.IndexOf('\t',start);
                    data.id_ = int.Parse(line.Substring(start,index-start));
                    start = index + 1;
                    index = line.IndexOf('\t',start);
                    data.tag_ = line.Substring(start,index-start).Replace("\\n","\n");
                    data.text_ = line.Substring(index+1).Replace("\\n","\n");
                    // Pads with nulls so ids may appear in any order and with gaps.
                    while(systemTable_.Count <= data.id_)
                    {
                        systemTable_.Add(null);
                    }
                    systemTable_[data.id_] = data;
                }catch
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Writes a count, then the id, tag and text of each non-null entry; free slots are not
    /// written, and Deserialize rebuilds them from the stored ids.
    /// </summary>
    public static void Serialize(java.io.OutputStream stream)
    {
        List<TextData> serializeTable = new List<TextData>();
        for(int idx = 0;idx < userTable_.Count;idx++)
        {
            if(userTable_[idx] == null)
            {
                continue;
            }
            serializeTable.Add(userTable_[idx]);
        }
        bririlin.unity.util.StreamUtil.WriteInt(stream,serializeTable.Count);
        foreach(TextData data in serializeTable)
        {
            bririlin.unity.util.StreamUtil.WriteInt(stream,data.id_);
            bririlin.unity.util.StreamUtil.WriteString(stream,data.tag_);
            bririlin.unity.util.StreamUtil.WriteString(stream,data.text_);
        }
    }

    public static void Deserialize(java.io.InputStream stream)
    {
        // Replaces the whole user table, so every tag's earlier entries are lost; an empty stream
        // leaves the table empty.
        userTable_ = new List<TextData>();
        if(stream.Available() > 0)
        {
            int count = bririlin.unity.util.StreamUtil.ReadInt(stream);
            for(int idx = 0;idx < count ;idx++)
            {
                int id_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                string tag_ = bririlin.unity.util.StreamUtil.ReadString(stream);
                string text_ = bririlin.unity.util.StreamUtil.ReadString(stream);
                // Pads with nulls so each entry lands at its stored id, which recreates the gaps
                // that Clear left.
                while(id_ >= userTable_.Count)
                {
                    userTable_.Add(null);
                }
                userTable_[id_] = new TextData();
                userTable_[id_].id_ = id_;
                userTable_[id_].tag_ = tag_;
                userTable_[id_].text_ = text_;
            }
        }
    }
}


}
}
}
