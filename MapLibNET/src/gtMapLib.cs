/*
 * Keeps a library of maps and icons in two lists, addressed by handle and by position, and reads
 * and writes them as one chunked package file, encrypted when a key is given. NewMap and NewIcon
 * load an image through gtImageLoader and add the result. Save writes a header chunk with the two
 * counts, then each map, each icon and an end chunk, and Open reads that layout back, either
 * replacing the current lists or merging into them. Most public methods first clear a leftover
 * error and report failure through m_err_num, copied in from helper objects with m_copy_err.
 * Objects are reference-counted: temporary references are released, and __dtor runs when the count
 * reaches zero, except once runtime shutdown has started.
 */
namespace MapLibNET
{
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;

internal class gtLicense : gtObject
{
    private static gtLicense m_unload_stopper;
    /// <summary>
    /// Static, so every gtLicense shares the outcome of the last LicenseKey call; in this class
    /// only LicenseKey writes it.
    /// </summary>
    private static bool m_license_key_valid;

    public gtLicense()
    {
    }

    /// <summary>
    /// Checks a license key. No key record to check against ships with the library, so no key is
    /// accepted: the answer is false with the error set, and m_license_key_valid stays false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool LicenseKey(gtString key)
    {
        // The error is cleared first, so afterwards the only error left is 10003 with the
        // no-license message.
        m_clear_err();
        m_license_key_valid = false;
        m_set_err(10003, Module.ERRMSG_NO_VALID_LICENSE);
        return false;
    }

    /// <summary>
    /// Maps a character of the 62-symbol alphabet 0-9, A-Z, a-z to a value from 0 to 61, adds
    /// chiffer modulo 62 and maps the sum back to a character. For example, 'Z' is 35, and with
    /// chiffer 1 it becomes 36, which is 'a'. m_en_char subtracts instead, so for chiffer from 0 to
    /// 61 the two methods undo each other.
    /// </summary>
    private sbyte m_de_char(sbyte encoded, sbyte chiffer)
    {
        sbyte num = 0;
        if ((encoded >= '0') && (encoded <= '9'))
        {
            num = (sbyte) (encoded - 0x30);
        }
        else if ((encoded >= 0x41) && (encoded <= 90))
        {
            // 0x37 is 'A' minus 10, so 'A' gives 10 and 'Z' gives 35.
            num = (sbyte) (encoded - 0x37);
        }
        else if ((encoded >= 0x61) && (encoded <= 0x7a))
        {
            // 0x3d is 'a' minus 36, so 'a' gives 36 and 'z' gives 61.
            num = (sbyte) (encoded - 0x3d);
        }
        else
        {
            // Any character outside the alphabet counts as 0, the same value as '0'.
            num = 0;
        }
        // C# % keeps the sign of the left operand, so a negative chiffer can leave num negative.
        // Such a value fits none of the ranges below, and the result is 0.
        num = (sbyte) ((num + chiffer) % 0x3e);
        sbyte num2 = 0;
        if (((byte) (num)) <= 9)
        {
            num2 = (sbyte) (num + 0x30);
        }
        else if (((byte) (num + 0xf6)) <= 0x19)
        {
            num2 = (sbyte) (num + 0x37);
        }
        else if (((byte) (num + 220)) <= 0x19)
        {
            num2 = (sbyte) (num + 0x3d);
        }
        return num2;
    }

    /// <summary>
    /// Inverse of m_de_char: the value is shifted down by chiffer, and adding 62 before the modulus
    /// keeps it from 0 to 61 for chiffer from 0 to 61. For example, 'a' (36) with chiffer 1 gives
    /// 35, which is 'Z'.
    /// </summary>
    private sbyte m_en_char(sbyte plain, sbyte chiffer)
    {
        sbyte num = 0;
        if ((plain >= '0') && (plain <= '9'))
        {
            num = (sbyte) (plain - 0x30);
        }
        else if ((plain >= 0x41) && (plain <= 90))
        {
            num = (sbyte) (plain - 0x37);
        }
        else if ((plain >= 0x61) && (plain <= 0x7a))
        {
            num = (sbyte) (plain - 0x3d);
        }
        else
        {
            num = 0;
        }
        num = (sbyte) (((num - chiffer) + 0x3e) % 0x3e);
        sbyte num2 = 0;
        if (((byte) (num)) <= 9)
        {
            num2 = (sbyte) (num + 0x30);
        }
        else if (((byte) (num + 0xf6)) <= 0x19)
        {
            num2 = (sbyte) (num + 0x37);
        }
        else if (((byte) (num + 220)) <= 0x19)
        {
            num2 = (sbyte) (num + 0x3d);
        }
        return num2;
    }

    /// <summary>
    /// Reads len ASCII digits from start as a decimal number. Only len 4 and len 2 are handled, and
    /// any other length gives 0. The characters are not checked to be digits. For example,
    /// '0','1','3','7' with len 4 give 0*1000 + 1*100 + 3*10 + 7 = 137.
    /// </summary>
    private short m_array_to_short(sbyte[] arr, short start, short len)
    {
        short num = 0;
        if ((int) len == 4)
        {
            // The terms are the thousands, hundreds and tens digits plus the last digit. 0x3e8 is
            // 1000, and the trailing - 0x30 belongs to arr[start + 3].
            num = (short) (((arr[start + 3] + ((short) (((((arr[start + 1] - 0x30) * 100) + ((arr[start + 0] - 0x30) * 0x3e8)) + ((arr[start + 2] - 0x30) * 10))))) - 0x30));
        }
        else if ((int) len == 2)
        {
            num = (short) (((arr[start + 0] - 0x30) * 10) + ((arr[start + 1] - 0x30)));
        }
        return num;
    }

    /// <summary>
    /// Suppresses finalization; the cleanup itself is Close, run when the last reference is
    /// released.
    /// </summary>
    public void __dummyfinalizer()
    {
        GC.SuppressFinalize(this);
    }
}

internal partial class gtMapLib : gtObject
{
    // Fields
    public fpOnProgress CallbackProgress;
    /// <summary>
    /// Progress hooks, each of which may be null; m_progress_begin, m_progress and m_progress_end
    /// skip an unset hook. zMapLib sets all three so they forward to its events.
    /// </summary>
    public fpOnProgressBegin CallbackProgressBegin;
    public fpOnProgressEnd CallbackProgressEnd;
    /// <summary>
    /// Passed unchanged as the first argument of every progress callback. The constructor sets it
    /// to null, and zMapLib's handlers ignore it.
    /// </summary>
    public unsafe void* Parent;
    /// <summary>
    /// Set by Cancel, possibly from another thread. Long operations are expected to poll this flag.
    /// Save and Open clear it when they start, so only a Cancel made while one runs stops it.
    /// </summary>
    public bool m_bCancel;
    /// <summary>
    /// Both lists hold items reachable by handle and by a position counted from 1. Close closes
    /// their items and then the lists themselves.
    /// </summary>
    private gtLinkedList m_icons;
    private gtLinkedList m_maps;

    // Methods
    public unsafe gtMapLib()
    {
        // If either list allocation throws, the finally block calls __dummyfinalizer so that a half-built
        // object is not finalized.
        bool ctor_completed = false;
        try
        {
            this.m_maps = new gtLinkedList();
            this.m_icons = new gtLinkedList();
            this.CallbackProgress = null;
            this.CallbackProgressBegin = null;
            this.CallbackProgressEnd = null;
            this.Parent = null;
            ctor_completed = true;
        }
        finally
        {
            if (!ctor_completed)
            {
                this.__dummyfinalizer();
            }
        }
    }

    /// <summary>
    /// Closes every map and icon, then the two lists. Open calls it when merge is false, to drop
    /// the current contents before loading.
    /// </summary>
    public override void Close()
    {
        this.m_maps.CloseItems();
        this.m_icons.CloseItems();
        this.m_maps.Close();
        this.m_icons.Close();
    }

    public gtMap NewMap(gtString strImagePath, gtString strName)
    {
        // The default segment size is 256 x 256, the same default that zMapLib.NewMapData uses.
        return this.NewMap(strImagePath, strName, 0x100, 0x100);
    }
    
    /// <summary>
    /// Creates a map without a bitmap and adds it. If AddMap fails, m_err_num is set, the new map's
    /// reference is released and null is returned, so the caller gets either a listed map or null
    /// with the error set.
    /// </summary>
    public gtMap NewMap(gtString Name)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        gtMap map = new gtMap(Name);
        this.AddMap(map);
        if (((this.m_err_num != 0) && (map != null)) && !(Environment.HasShutdownStarted))
        {
            // ReleaseObject returns the count of references left. At zero this was the last one,
            // and __dtor frees the object. Once runtime shutdown has started, nothing is released
            // and the objects are left to the runtime.
            if (map.ReleaseObject() == 0)
            {
                map.__dtor();
            }
            map = null;
        }
        return map;
    }

    /// <summary>
    /// Closes the map before unlinking it by handle. The caller's own reference is not released
    /// here, and a null map or list is ignored.
    /// </summary>
    public void RemoveMap(gtMap map)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        if ((this.m_maps != null) && !(map == null))
        {
            map.Close();
            this.m_maps.Remove(map.GetHandle());
        }
    }

    /// <summary>
    /// The reference handed back by GetByHandle is released at the end, after the map has been
    /// closed and unlinked. If the lookup yields null, RemoveMap ignores it and nothing is
    /// released.
    /// </summary>
    public void RemoveMap(int handle)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        gtMap map = (this.m_maps != null) ? (gtMap)this.m_maps.GetByHandle(handle) : null;
        this.RemoveMap(map);
        if (((map != null) && !(Environment.HasShutdownStarted)) && (map.ReleaseObject() == 0))
        {
            map.__dtor();
        }
    }

    /// <summary>
    /// Same order as RemoveMap: close the icon, then unlink it by handle. The caller's reference
    /// stays with the caller.
    /// </summary>
    public void RemoveIcon(gtIcon icon)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        if (!(icon == null))
        {
            icon.Close();
            this.m_icons.Remove(icon.GetHandle());
        }
    }

    /// <summary>
    /// Looks the icon up by handle, closes and unlinks it, then drops the reference the lookup
    /// returned. A null lookup result does nothing.
    /// </summary>
    public void RemoveIcon(int handle)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        gtIcon icon = (gtIcon)this.m_icons.GetByHandle(handle);
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        if (icon != null)
        {
            icon.Close();
            this.m_icons.Remove(icon.GetHandle());
            if ((!(Environment.HasShutdownStarted) && (icon != null)) && (icon.ReleaseObject() == 0))
            {
                icon.__dtor();
            }
        }
    }

    /// <summary>
    /// As with RemoveMap(int), the reference returned by the list is the caller's to release.
    /// </summary>
    public gtMap GetMapByHandle(int handle)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return (gtMap)this.m_maps.GetByHandle(handle);
    }

    /// <summary>
    /// Linear scan in list order that returns the first map whose name compares equal. An empty
    /// list or no match gives null.
    /// </summary>
    public gtMap GetMapByName(gtString mapName)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        int map_count = this.m_maps.Count();
        gtMap candidate_map = null;
        // The list is indexed from 1 through Count inclusive.
        for (int i = 1; i <= map_count; i++)
        {
            candidate_map = (gtMap)this.m_maps.GetByIndex(i);
            gtString name = candidate_map.GetName();
            // The comparison result is taken before the temporary name is released, because name
            // must not be used after __dtor.
            bool names_match = name.Compare(mapName);
            if ((name != null) && !(Environment.HasShutdownStarted))
            {
                if (name.ReleaseObject() == 0)
                {
                    name.__dtor();
                }
            }
            else
            {
                name = null;
            }
            // On a match, the loop exits without releasing candidate_map, so the caller receives the
            // reference. Each non-matching item is released, and if nothing matches the method
            // returns null.
            if (names_match)
            {
                break;
            }
            if ((candidate_map != null) && !(Environment.HasShutdownStarted))
            {
                if (candidate_map.ReleaseObject() == 0)
                {
                    candidate_map.__dtor();
                }
                candidate_map = null;
            }
        }
        return candidate_map;
    }

    public int GetMapCount()
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return this.m_maps.Count();
    }

    public gtIcon GetIconByHandle(int handle)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return (gtIcon)this.m_icons.GetByHandle(handle);
    }

    /// <summary>
    /// Same scan as GetMapByName, over the icons. The first match is returned with its reference
    /// kept for the caller; each other icon and every temporary name is released.
    /// </summary>
    public gtIcon GetIconByName(gtString iconName)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        int icon_count = this.m_icons.Count();
        gtIcon candidate_icon = null;
        for (int i = 1; i <= icon_count; i++)
        {
            candidate_icon = (gtIcon)this.m_icons.GetByIndex(i);
            gtString name = candidate_icon.GetName();
            bool names_match = name.Compare(iconName);
            if ((name != null) && !(Environment.HasShutdownStarted))
            {
                if (name.ReleaseObject() == 0)
                {
                    name.__dtor();
                }
            }
            else
            {
                name = null;
            }
            if (names_match)
            {
                break;
            }
            if ((candidate_icon != null) && !(Environment.HasShutdownStarted))
            {
                if (candidate_icon.ReleaseObject() == 0)
                {
                    candidate_icon.__dtor();
                }
                candidate_icon = null;
            }
        }
        return candidate_icon;
    }

    public int GetIconCount()
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return this.m_icons.Count();
    }

    /// <summary>
    /// No key is passed, so m_open_file opens the package as a plain gtFile.
    /// </summary>
    public void Open(gtString FilePath, [MarshalAs(UnmanagedType.U1)] bool merge)
    {
        this.Open(FilePath, merge, null);
    }

    /// <summary>
    /// Replaces the current contents (merge is false) and reads without encryption.
    /// </summary>
    public void Open(gtString FilePath)
    {
        this.Open(FilePath, false, null);
    }

    /// <summary>
    /// Builds the icon, then loads the image file through a temporary gtImageLoader. When the
    /// loader reports no error, the icon gets the bitmap and is added to the list.
    /// </summary>
    public gtIcon NewIcon(gtString FilePath, gtString Name)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        gtIcon icon = new gtIcon(Name);
        gtImageLoader loader = new gtImageLoader();
        gtBitmap bitmap = loader.Load(FilePath);
        // m_copy_err copies the loader's error into this object and returns its number, so zero
        // means the image loaded.
        if (this.m_copy_err(loader) == 0)
        {
            icon.SetBitmap(bitmap);
            this.AddIcon(icon);
        }
        // The bitmap and loader references taken here are dropped whether or not loading worked.
        // The loader is freed through DestroyImageLoader rather than __dtor.
        if ((bitmap != null) && !(Environment.HasShutdownStarted))
        {
            if (bitmap.ReleaseObject() == 0)
            {
                bitmap.__dtor();
            }
        }
        else
        {
            bitmap = null;
        }
        if ((loader != null) && !(Environment.HasShutdownStarted))
        {
            if (loader.ReleaseObject() == 0)
            {
                loader.DestroyImageLoader();
            }
        }
        else
        {
            loader = null;
        }
        // Any error, from loading or from AddIcon, discards the new icon and returns null.
        // m_err_num keeps the error for the caller.
        if (((this.m_err_num != 0) && (icon != null)) && !(Environment.HasShutdownStarted))
        {
            if (icon.ReleaseObject() == 0)
            {
                icon.__dtor();
            }
            icon = null;
        }
        return icon;
    }

    /// <summary>
    /// Only sets the flag. Save and Open test it before each map or icon, so the item being
    /// processed finishes first.
    /// </summary>
    public void Cancel()
    {
        m_bCancel = true;
    }

    /// <summary>
    /// No key is passed, so the package is written as a plain file.
    /// </summary>
    public void Save(gtString FilePath)
    {
        this.Save(FilePath, null);
    }

    /// <summary>
    /// Writes a PICP chunk: a header with the payload length, then the palette as raw bytes. Each
    /// RGBQUAD is 4 bytes, so numColors &lt;&lt; 2 is the length; 256 colors give 1024 bytes.
    /// </summary>
    public unsafe void WritePICP(gtFile hMapFile, RGBQUAD* pPalette, int numColors)
    {
        gtChunk chunk;
        int byte_count = numColors << 2;
        checked
        {
            chunk = new gtChunk();
            // The chunk header records the payload length. The palette bytes must follow it
            // immediately, and exactly byte_count bytes are written.
            chunk.WriteHeader(hMapFile, gtChunk.ID_PICP, byte_count);
            // The chunk object is needed only for the header, so it is released before the palette
            // is written.
            if ((chunk != null) && !(Environment.HasShutdownStarted))
            {
                if (chunk.ReleaseObject() == 0)
                {
                    chunk.__dtor();
                }
            }
            else
            {
                chunk = null;
            }
            hMapFile.Write((void*) pPalette, byte_count);
        }
    }

    /// <summary>
    /// Loads the image as NewIcon does. seg_width and seg_height are the segment size of the map.
    /// </summary>
    public gtMap NewMap(gtString strImagePath, gtString strName, int seg_width, int seg_height)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        gtMap map = new gtMap(strName);
        gtImageLoader loader = new gtImageLoader();
        gtBitmap bitmap = loader.Load(strImagePath);
        // Zero from m_copy_err means the loader succeeded. Only then does the map take the bitmap
        // with the given segment size and join the list.
        if (this.m_copy_err(loader) == 0)
        {
            map.SetBitmap(bitmap, seg_width, seg_height);
            this.AddMap(map);
        }
        // The temporary bitmap and loader references are released in either case.
        if ((bitmap != null) && !(Environment.HasShutdownStarted) && (bitmap.ReleaseObject() == 0))
        {
            bitmap.__dtor();
        }
        if ((loader != null) && !(Environment.HasShutdownStarted) && (loader.ReleaseObject() == 0))
        {
            loader.DestroyImageLoader();
        }
        // An error from the loader or from AddMap discards the map and returns null, leaving the
        // error in m_err_num.
        if (((this.m_err_num != 0) && (map != null)) && !(Environment.HasShutdownStarted))
        {
            if (map.ReleaseObject() == 0)
            {
                map.__dtor();
            }
            map = null;
        }
        return map;
    }

    /// <summary>
    /// An insert failure surfaces in m_err_num through m_copy_err, which NewMap and Open test right
    /// after calling this.
    /// </summary>
    public void AddMap(gtMap map)
    {
        this.m_maps.Insert(map);
        this.m_copy_err(this.m_maps);
    }

    /// <summary>
    /// Same as AddMap, for the icon list.
    /// </summary>
    public void AddIcon(gtIcon icon)
    {
        this.m_icons.Insert(icon);
        this.m_copy_err(this.m_icons);
    }

    /// <summary>
    /// index counts from 0; the list counts from 1. The caller owns one reference.
    /// </summary>
    public gtMap GetMapByIndex(int index)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return (gtMap)this.m_maps.GetByIndex(index + 1);
    }

    /// <summary>
    /// Converts the caller's index, counted from 0, to the list's index, counted from 1: index 0
    /// returns the first icon.
    /// </summary>
    public gtIcon GetIconByIndex(int index)
    {
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        return (gtIcon)this.m_icons.GetByIndex(index + 1);
    }

    /// <summary>
    /// The package file: encrypted through gtAutoCryptFile when a key is given.
    /// </summary>
    private gtFile m_open_file(gtString FilePath, gtString key, short mode)
    {
        // A null or empty key gives a plain gtFile; otherwise a gtAutoCryptFile keyed with it is
        // used. Both are opened with mode. The file is returned even when opening failed, with the
        // error copied into m_err_num, so callers check the error and still release the file.
        gtFile file;
        if ((key != null) && (key.Len() > 0))
        {
            gtAutoCryptFile crypt_file = new gtAutoCryptFile();
            crypt_file.SetKey(key);
            file = crypt_file;
        }
        else
        {
            file = new gtFile();
        }
        file.Open(FilePath, mode);
        this.m_copy_err(file);
        return file;
    }

    /// <summary>
    /// Each progress helper calls its hook only when one is set, passing Parent. Here max is the
    /// total number of maps and icons.
    /// </summary>
    private unsafe void m_progress_begin(int max)
    {
        if (this.CallbackProgressBegin != null)
        {
            this.CallbackProgressBegin(this.Parent, max);
        }
    }

    private unsafe void m_progress(int value)
    {
        if (this.CallbackProgress != null)
        {
            this.CallbackProgress(this.Parent, value);
        }
    }

    private unsafe void m_progress_end()
    {
        if (this.CallbackProgressEnd != null)
        {
            this.CallbackProgressEnd(this.Parent);
        }
    }

    /// <summary>
    /// Writes the package: a header chunk with the counts, each map (compressed), each icon and
    /// an end chunk, reporting one progress step per map or icon. Cancel stops it and removes
    /// the unfinished file.
    /// </summary>
    public unsafe void Save(gtString FilePath, gtString key)
    {
        this.m_bCancel = false;
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        // The file is opened for writing, and is encrypted when key is not empty.
        gtFile file = this.m_open_file(FilePath, key, InputOutput.omWrite);
        if (this.m_err_num == 0)
        {
            int map_count = this.m_maps.Count();
            int icon_count = this.m_icons.Count();
            int step = 0;
            gtChunk chunk = new gtChunk();
            // Progress runs up to map_count + icon_count. With 3 maps and 2 icons, the hooks see
            // begin(5), then steps 1 to 5.
            this.m_progress_begin(map_count + icon_count);
            // The header payload is 8 bytes, the two 4-byte counts, and Open checks for exactly
            // that size.
            chunk.WriteHeader(file, gtChunk.ID_MAPLIB, 8);
            file.Write((void*)(&map_count), 4);
            file.Write((void*)(&icon_count), 4);
            this.m_copy_err(file);
            // Each loop stops at the first error or once a cancel is seen. The map reference from
            // GetByIndex is released after the map is saved.
            for (int i = 1; (i <= map_count) && (this.m_err_num == 0) && !this.m_bCancel; i++)
            {
                gtMap map = (gtMap)this.m_maps.GetByIndex(i);
                map.Save(file, true);
                this.m_copy_err(map);
                if (!(Environment.HasShutdownStarted) && (map.ReleaseObject() == 0))
                {
                    map.__dtor();
                }
                this.m_progress(++step);
            }
            // Same loop for the icons, continuing the step count after the maps.
            for (int i = 1; (i <= icon_count) && (this.m_err_num == 0) && !this.m_bCancel; i++)
            {
                gtIcon icon = (gtIcon)this.m_icons.GetByIndex(i);
                icon.Save(file);
                this.m_copy_err(icon);
                if (!(Environment.HasShutdownStarted) && (icon.ReleaseObject() == 0))
                {
                    icon.__dtor();
                }
                this.m_progress(++step);
            }
            // The end chunk is written only when nothing failed; Open stops reading when it
            // reaches this chunk.
            if (this.m_err_num == 0)
            {
                chunk.WriteHeader(file, gtChunk.ID_END, 0);
                this.m_copy_err(chunk);
            }
            if (!(Environment.HasShutdownStarted) && (chunk.ReleaseObject() == 0))
            {
                chunk.__dtor();
            }
            this.m_progress_end();
        }
        // The file is closed whether or not opening or writing worked.
        file.Close();
        // A cancelled save without an error is deleted after closing. A save that stopped on an
        // error leaves its file in place.
        if (this.m_bCancel && (this.m_err_num == 0))
        {
            file.Delete(FilePath);
        }
        if (!(Environment.HasShutdownStarted) && (file.ReleaseObject() == 0))
        {
            file.__dtor();
        }
    }

    /// <summary>
    /// Reads a package Save wrote. Without merge the loaded maps and icons are dropped first;
    /// with merge the package's maps and icons are added to them. The maps and icons keep the
    /// file open and read their bitmaps from it when needed.
    /// </summary>
    public unsafe void Open(gtString FilePath, [MarshalAs(UnmanagedType.U1)] bool merge, gtString key)
    {
        uint id = 0;
        int size = 0;
        int map_count = 0;
        int icon_count = 0;

        this.m_bCancel = false;
        if (this.m_err_num != 0)
        {
            this.m_clear_err0();
        }
        // When not merging, the current maps and icons are dropped before the file is opened, even
        // if opening then fails.
        if (!merge)
        {
            this.Close();
        }
        gtFile file = this.m_open_file(FilePath, key, InputOutput.omRead);
        gtChunk chunk = new gtChunk();
        if (this.m_err_num == 0)
        {
            chunk.ReadHeader(file, &id, &size);
            // The first chunk must be the ID_MAPLIB header with an 8-byte payload, as Save writes
            // it; anything else gives error 10011.
            if ((this.m_copy_err(chunk) == 0) && ((id != gtChunk.ID_MAPLIB) || (size != 8)))
            {
                m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            }
        }
        if (this.m_err_num == 0)
        {
            // The two counts only size the progress range. Reading continues until an ID_END
            // chunk, not for that many items.
            file.Read((void*)(&map_count), 4);
            file.Read((void*)(&icon_count), 4);
            this.m_copy_err(file);
        }
        if (this.m_err_num == 0)
        {
            int step = 0;
            this.m_progress_begin(map_count + icon_count);
            // Each pass reads the next chunk header and hands the file to the map or icon loader
            // matching its id. An error, ID_END, an unknown id or a cancel ends the loop, and
            // items already added stay in the lists.
            while ((this.m_err_num == 0) && !this.m_bCancel)
            {
                chunk.ReadHeaderStay(file, &id, &size);
                if ((this.m_copy_err(chunk) != 0) || (id == gtChunk.ID_END))
                {
                    break;
                }
                if (id == gtChunk.ID_MAP)
                {
                    gtMap map = new gtMap();
                    map.LoadFromMapLib(file);
                    // The map is added only when it loaded without error, and this loop's
                    // reference is released either way.
                    if (this.m_copy_err(map) == 0)
                    {
                        this.AddMap(map);
                    }
                    if (!(Environment.HasShutdownStarted) && (map.ReleaseObject() == 0))
                    {
                        map.__dtor();
                    }
                }
                else if (id == gtChunk.ID_ICON)
                {
                    gtIcon icon = new gtIcon();
                    icon.LoadFromMapLib(file);
                    if (this.m_copy_err(icon) == 0)
                    {
                        this.AddIcon(icon);
                    }
                    if (!(Environment.HasShutdownStarted) && (icon.ReleaseObject() == 0))
                    {
                        icon.__dtor();
                    }
                }
                else
                {
                    // An unknown chunk id stops reading with error 10011.
                    m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
                    break;
                }
                this.m_progress(++step);
            }
            this.m_progress_end();
        }
        if (!(Environment.HasShutdownStarted) && (chunk.ReleaseObject() == 0))
        {
            chunk.__dtor();
        }
        // Releases this method's own references to the chunk and the file.
        if (!(Environment.HasShutdownStarted) && (file.ReleaseObject() == 0))
        {
            file.__dtor();
        }
    }

    public void __dummyfinalizer()
    {
        GC.SuppressFinalize(this);
    }
}
}
