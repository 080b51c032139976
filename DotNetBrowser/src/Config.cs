/*
 * Keeps the browser's user settings in one file in the user's isolated storage for this assembly,
 * written and read with BinaryFormatter. The IsoFile and IsoStream getters open the store and the
 * file only when first used. Load, Save and Reset each close both in a finally, so the handles
 * last for one operation only. The stream, store and formatter fields are NonSerialized and stay
 * out of the file. Fields marked OptionalField let files saved before those fields existed still
 * load, with defaults set by the OnDeserializing method.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Reflection;


namespace DotNetBrowser
{
  [Serializable]
  [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
  public class Config
  {
    private int _windowWidth = 1024;
    private int _windowHeight = 700;
    private FormWindowState _winState = FormWindowState.Maximized;
    private StringCollection _userAssemblyPaths = new StringCollection ();
    private bool _enableObjectInspection = true;
    private Dictionary<uint, DeserializerProviderBase> _namespaceDeserializationSettings =
      new Dictionary<uint,DeserializerProviderBase>();

    [NonSerialized]
    const string IsoFilename = "DotNetBrowser.Config";
    [NonSerialized]
    private BinaryFormatter _binaryFormatter;
    [NonSerialized]
    private IsolatedStorageFileStream _isoStream;
    [NonSerialized]
    private IsolatedStorageFile _isoFile;

    private byte[] _dockConfig;
    private DeserializerProviderBase _globalDeserializer;

    /// <summary>
    /// A file saved before this field existed still loads without error. The field then keeps the
    /// value set in FixupEarlierSerializedVersion.
    /// </summary>
    [OptionalField (VersionAdded = 2)]
    private bool _hideEmptyNamespaces;
    [OptionalField (VersionAdded = 3)]
    private string _lastAssemblyManagerDir;

    public Config()
    {
    }    

    /// <summary>
    /// BinaryFormatter runs no constructor or field initializer when it deserializes. This method
    /// runs before the stored values are assigned, so its defaults remain only for fields the file
    /// lacks.
    /// </summary>
    [OnDeserializing]
    private void
    FixupEarlierSerializedVersion ( StreamingContext sc )
    {
      _hideEmptyNamespaces = false;
      LastAssemblyManagerDir = Environment.GetFolderPath ( Environment.SpecialFolder.UserProfile );
    }

    public int
    WindowWidth
    {
      get { return _windowWidth; }
      set { _windowWidth = value; }
    }

    public int
    WindowHeight
    {
      get { return _windowHeight; }
      set { _windowHeight = value; }
    }

    public FormWindowState
    WindowState
    {
      get { return _winState; }
      set { _winState = value; }
    }

    public StringCollection
    UserAssemblyPaths
    {
      get { return _userAssemblyPaths; }
      set { _userAssemblyPaths = value; }
    }

    public bool
    EnableObjectInspection
    {
      get { return _enableObjectInspection; }
      set { _enableObjectInspection = value; }
    }

    public byte[]
    DockConfig
    {
      get { return _dockConfig; }
      set { _dockConfig = value; }
    }

    public Dictionary<uint, DeserializerProviderBase>
    NamespaceDeserializers
    {
      get { return _namespaceDeserializationSettings; }
      set { _namespaceDeserializationSettings = value; }
    }

    public DeserializerProviderBase
    GlobalDeserializer
    {
      get { return _globalDeserializer; }
      set { _globalDeserializer = value; }
    }

    public bool
    HideEmptyNamespaces
    {
      get { return _hideEmptyNamespaces; }
      set { _hideEmptyNamespaces = value; }
    }

    public string
    LastAssemblyManagerDir
    {
      get { return _lastAssemblyManagerDir; }
      set { _lastAssemblyManagerDir = value; }
    }

    public static Config
    Load()
    {
      Config cfg = new Config();
      try
      {
        // Reading IsoStream opens the file, or creates it empty. A length of zero means nothing
        // has been saved, so the defaults are returned without deserializing.
        if ( 0 == cfg.IsoStream.Length )
          return cfg;

        try
        {
          // The object returned is a new Config read from the file. cfg serves only to reach the
          // file, and the finally closes its handles.
          return (Config)cfg.Serializer.Deserialize ( cfg.IsoStream );
        }
        catch
        {
          // If an existing storage file is corrupt, it would never be
          // repaired.  Just start over with a clean config file.
          cfg.CloseIsoStorage ();
          // CloseIsoStorage closed the stream, so the file can be deleted. It also released the
          // store, so IsoFile opens it again here, and the outer finally closes that second
          // handle.
          cfg.IsoFile.DeleteFile ( IsoFilename );
          return new Config ();
        }
      }
      catch ( Exception e )
      {
        // A failure to open the store or the file ends here. The method then returns defaults
        // after the finally has run.
        Trace.WriteLine ( "** couldn't load DotNetBrowser.Config from isolated storage: " + e );
      }
      finally
      {
        cfg.CloseIsoStorage ();
      }
      return new Config();
    }

    public static void
    Reset()
    {
      Config cfg = new Config();
      try
      {
        // A fresh Config is made only to reach the store. Its settings are not used.
        cfg.IsoFile.DeleteFile(IsoFilename);
      }
      catch ( Exception e )
      {
        Trace.WriteLine ( "** couldn't reset DotNetBrowser.Config in isolated storage: " + e );
      }
      finally
      {
        cfg.CloseIsoStorage();
      }
    }
    
    public void
    Save()
    {
      try
      {
        // The stream opens at position 0 on the existing file. Without this truncation, a shorter
        // serialization would leave old bytes after the new data.
        IsoStream.SetLength ( 0 ); // clear the stream
        Serializer.Serialize ( IsoStream, this );
      }
      catch ( Exception e )
      {
        // Failures are only traced, so the caller is not told that the settings were not saved.
        Trace.WriteLine ( "** couldn't save DotNetBrowser.Config to isolated storage: " + e );
      }
      finally
      {
        CloseIsoStorage ();
      }
    }

    private BinaryFormatter
    Serializer
    {
      get
      {
        if (_binaryFormatter == null)
          _binaryFormatter = new BinaryFormatter();

        return _binaryFormatter;
      }
    }

    private IsolatedStorageFileStream
    IsoStream
    {
      get
      {
        // OpenOrCreate with ReadWrite lets Load and Save use the same getter. On a first Load this
        // creates an empty file, which the zero-length check in Load handles.
        if ( _isoStream == null )
          _isoStream = new IsolatedStorageFileStream ( IsoFilename, FileMode.OpenOrCreate,
                                                       FileAccess.ReadWrite, IsoFile );

        return _isoStream;
      }
    }

    private IsolatedStorageFile
    IsoFile
    {
      get
      {
        if (_isoFile == null)
          _isoFile = IsolatedStorageFile.GetUserStoreForAssembly();

        return _isoFile;
      }
    }

    private void
    CloseIsoStorage()
    {
      // Setting the fields to null lets the lazy getters open fresh handles on the next operation.
      if ( _isoStream != null )
      {
        _isoStream.Close();
        _isoStream = null;
      }
      if (_isoFile != null)
      {
        _isoFile.Close();
        _isoFile = null;
      }
    }
  }
}
