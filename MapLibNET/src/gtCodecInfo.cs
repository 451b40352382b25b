/*
 * Holds one codec's descriptive texts, its magic object and three capability flags, with every
 * stored object kept as a counted reference. Shared builds one instance per codec static field
 * from plain strings and adds a reference on each call. The string and magic getters add a
 * reference before returning, so each caller owns one release. The setters drop the previous value
 * and call __dtor on it when its count reaches zero, but they skip that drop once the runtime is
 * shutting down. The boolean flags are plain values with no counting.
 */
namespace MapLibNET;

using System;


/// <summary>
/// Describes one codec: names, file extensions, MIME types, magic data and whether it can load,
/// save or load a window.
/// </summary>
internal class gtCodecInfo : gtObject
{
	private gtString m_strName;
	private gtString m_strDescription;
	private gtString m_strCopyright;
	private gtString m_strVersion;
	private gtObject m_objMagic;
	private gtString m_strExtensions;
	private gtString m_strMimeTypes;
	/// <summary>
	/// Shared sets these flags only when it creates the instance. Later Shared calls with other
	/// flags leave them unchanged.
	/// </summary>
	private bool m_bCanLoad;
	private bool m_bCanSave;
	private bool m_bCanLoadPartial;
	/// <summary>
	/// The codec info a built-in codec keeps in its static field: made on the first call with the
	/// given texts and flags, then handed out with a reference for the caller to release.
	/// </summary>
	public static gtCodecInfo Shared (ref gtCodecInfo info, string name, string description,
			string extensions, string mimeTypes, bool canLoad, bool canSave, bool canLoadPartial) {
		// Only the first call for a given static field builds the object. Later calls ignore the
		// texts and flags passed in and return the existing instance.
		if (info == null) {
			info = new gtCodecInfo ();
			info.m_strName = new gtString (name);
			info.m_strDescription = new gtString (description);
			info.m_strExtensions = new gtString (extensions);
			info.m_strMimeTypes = new gtString (mimeTypes);
			info.m_bCanLoad = canLoad;
			info.m_bCanSave = canSave;
			info.m_bCanLoadPartial = canLoadPartial;
		}
		// Runs on every call, the first one included, so the count rises by one per GetCodecInfo
		// call and each caller holds a reference to release.
		info.AddReference ();
		return info;
	}
	/// <summary>
	/// Adds a reference for the caller, who must release the returned string.
	/// </summary>
	public gtString Name () {
		// A null field returns null and changes no count. Otherwise the stored object itself is
		// returned, with one more reference. The other object getters below work the same way.
		gtString r = m_strName;
		if (r != null) { r.AddReference (); }
		return m_strName;
	}
	public gtString Description () {
		gtString r = m_strDescription;
		if (r != null) { r.AddReference (); }
		return m_strDescription;
	}
	public gtString Copyright () {
		gtString r = m_strCopyright;
		if (r != null) { r.AddReference (); }
		return m_strCopyright;
	}
	public gtString Version () {
		gtString r = m_strVersion;
		if (r != null) { r.AddReference (); }
		return m_strVersion;
	}
	public gtString Extensions () {
		gtString r = m_strExtensions;
		if (r != null) { r.AddReference (); }
		return m_strExtensions;
	}
	public gtString MimeTypes () {
		gtString r = m_strMimeTypes;
		if (r != null) { r.AddReference (); }
		return m_strMimeTypes;
	}
	/// <summary>
	/// The object comes back as a plain gtObject, so its concrete type is whatever SetMagic was
	/// last given.
	/// </summary>
	public gtObject Magic () {
		gtObject r = m_objMagic;
		if (r != null) { r.AddReference (); }
		return m_objMagic;
	}
	/// <summary>
	/// Flag getters return plain values and touch no reference counts.
	/// </summary>
	public bool CanLoad () {
		return m_bCanLoad;
	}
	public bool CanSave () {
		return m_bCanSave;
	}
	public bool CanLoadPartial () {
		return m_bCanLoadPartial;
	}
	public void SetName (gtString name) {
		// Once shutdown has started this block is skipped, and the old value is overwritten
		// without its count being dropped.
		if (m_strName != null && !Environment.HasShutdownStarted) {
		    // A zero result from ReleaseObject leads to __dtor. Any other result leaves the object
		    // to its remaining holders and only drops this instance's reference.
		    if (m_strName.ReleaseObject () == 0) {
		        if (m_strName != null) {
		            m_strName.__dtor();
		        }
			}
			m_strName = null; 
		}
		
		// The new string gains a reference owned by this instance, which the next set or a
		// matching release gives back.
		if (name != null) {
			name.AddReference ();
		}
		
		// Passing null clears the field after the old value has been released.
		m_strName = name;
	}
	/// <summary>
	/// Builds a new string from the native text, so no reference is added for the caller.
	/// </summary>
	public unsafe void SetName (sbyte* name) {
		if (m_strName != null && !Environment.HasShutdownStarted) {
		    if (m_strName.ReleaseObject () == 0) {
		        if (m_strName != null) {
		            m_strName.__dtor();
		        }
			}
			m_strName = null; 
		}
		// The new string's starting count belongs to this instance, and the next setter call
		// releases it like any other stored value.
		m_strName = new gtString(name);
	}
	public void SetDescription (gtString description) {
		if (m_strDescription != null && !Environment.HasShutdownStarted) {
		    if (m_strDescription.ReleaseObject () == 0) {
		        if (m_strDescription != null) {
		            m_strDescription.__dtor();
		        }
			}
			m_strDescription = null; 
		}
		// Same release-then-add order as SetName.
		if (description != null) {
			description.AddReference ();
		}
		
		m_strDescription = description;
	}
	public unsafe void SetDescription (sbyte* description) {
		if (m_strDescription != null && !Environment.HasShutdownStarted) {
		    if (m_strDescription.ReleaseObject () == 0) {
		        if (m_strDescription != null) {
		            m_strDescription.__dtor();
		        }
			}
			m_strDescription = null; 
		}
		m_strDescription = new gtString(description);
	}
	/// <summary>
	/// Adds the reference before releasing the old value, so passing the stored string back in
	/// keeps it alive.
	/// </summary>
	public void SetCopyright (gtString copyright) {
		if (copyright != null) {
			copyright.AddReference ();
		}
		if (m_strCopyright != null && !Environment.HasShutdownStarted) {
		    if (m_strCopyright.ReleaseObject () == 0) {
		        if (m_strCopyright != null) {
		            m_strCopyright.__dtor();
		        }
			}
			m_strCopyright = null; 
		}
		m_strCopyright = copyright;
	}
	public unsafe void SetCopyright (sbyte* copyright) {
		if (m_strCopyright != null && !Environment.HasShutdownStarted) {
		    if (m_strCopyright.ReleaseObject () == 0) {
		        if (m_strCopyright != null) {
		            m_strCopyright.__dtor();
		        }
			}
			m_strCopyright = null; 
		}
		m_strCopyright = new gtString(copyright);
	}
	/// <summary>
	/// Same add-then-release order as SetCopyright.
	/// </summary>
	public void SetVersion (gtString version) {
		if (version != null) {
			version.AddReference ();
		}
		if (m_strVersion != null && !Environment.HasShutdownStarted) {
		    if (m_strVersion.ReleaseObject () == 0) {
		        if (m_strVersion != null) {
		            m_strVersion.__dtor();
		        }
			}
			m_strVersion = null; 
		}
		m_strVersion = version;
	}
	public unsafe void SetVersion (sbyte* version) {
		if (m_strVersion != null && !Environment.HasShutdownStarted) {
		    if (m_strVersion.ReleaseObject () == 0) {
		        if (m_strVersion != null) {
		            m_strVersion.__dtor();
		        }
			}
			m_strVersion = null; 
		}
		m_strVersion = new gtString(version);
	}
	/// <summary>
	/// Releases the old value first and then adds a reference to the new one, as SetName does.
	/// </summary>
	public void SetExtensions (gtString extensions) {
		if (m_strExtensions != null && !Environment.HasShutdownStarted) {
		    if (m_strExtensions.ReleaseObject () == 0) {
		        if (m_strExtensions != null) {
		            m_strExtensions.__dtor();
		        }
			}
			m_strExtensions = null; 
		}
		
		if (extensions != null) {
			extensions.AddReference ();
		}
		
		m_strExtensions = extensions;
	}
	public unsafe void SetExtensions (sbyte* extensions) {
		if (m_strExtensions != null && !Environment.HasShutdownStarted) {
		    if (m_strExtensions.ReleaseObject () == 0) {
		        if (m_strExtensions != null) {
		            m_strExtensions.__dtor();
		        }
			}
			m_strExtensions = null; 
		}
		m_strExtensions = new gtString(extensions);
	}
	/// <summary>
	/// Adds the reference to the new value before the old one is released, as SetCopyright does.
	/// </summary>
	public void SetMimeTypes (gtString mimeTypes) {
		if (mimeTypes != null) {
			mimeTypes.AddReference ();
		}
		if (m_strMimeTypes != null && !Environment.HasShutdownStarted) {
		    if (m_strMimeTypes.ReleaseObject () == 0) {
		        if (m_strMimeTypes != null) {
		            m_strMimeTypes.__dtor();
		        }
			}
			m_strMimeTypes = null; 
		}
		m_strMimeTypes = mimeTypes;
	}
	public unsafe void SetMimeTypes (sbyte* mimeTypes) {
		if (m_strMimeTypes != null && !Environment.HasShutdownStarted) {
		    if (m_strMimeTypes.ReleaseObject () == 0) {
		        if (m_strMimeTypes != null) {
		            m_strMimeTypes.__dtor();
		        }
			}
			m_strMimeTypes = null; 
		}
		m_strMimeTypes = new gtString(mimeTypes);
	}
	/// <summary>
	/// Same order as SetCopyright; the old magic object is torn down as a gtObject, not as a gtString.
	/// </summary>
	public void SetMagic (gtObject magic) {
		if (magic != null) {
			magic.AddReference ();
		}
		
		if (m_objMagic != null && !Environment.HasShutdownStarted) {
		    if (m_objMagic.ReleaseObject () == 0) {
		        if (m_objMagic != null) {
		            m_objMagic.__dtor();
		        }
			}
			m_objMagic = null; 
		}
		// Passing null leaves the field empty, so Magic then returns null.
		m_objMagic = magic;
	}
	/// <summary>
	/// Flag setters change only this instance. Shared returns this same instance for its static
	/// field, so later Shared callers see the change.
	/// </summary>
	public void SetCanLoad (bool canLoad) {
		m_bCanLoad = canLoad;
	}
	public void SetCanSave (bool canSave) {
		m_bCanSave = canSave;
	}
	public void SetCanLoadPartial (bool canLoadPartial) {
		m_bCanLoadPartial = canLoadPartial;
	}
/// <summary>
/// Only stops finalization. None of the stored strings or the magic object is released here.
/// </summary>
public void DestroyCodecInfo()
{
    System.GC.SuppressFinalize(this);
}
}
