/*
 * Holds the state of a backup import and relays an import session's events to the forms that watch
 * it. Two source paths with their extensions, and the path handed to the session, each raise a
 * change event when set. InitImportSession must run first: it creates the ImportSession and hooks
 * its events, which the ImportedSource setter and the path callback then rely on.
 * ExecuteImportSession runs the session on its own thread. The session's finish, failure, abort
 * and progress then come back out through this class's events. A separate method writes an XML
 * descriptor naming the two sources and a time span.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using GALRALIX.PluginManager;
using Model;
using Model.Data;

namespace GALRALIX
{
  public class WizardBackupImportManager
  {
    #region propery

    #region First source

    private string source_ = string.Empty;
    private string extension_ = string.Empty;

    /// <summary>
    /// The second source and extension pair reports changes through OnSource2Changed and
    /// OnExtension2Changed, apart from the first pair.
    /// </summary>
    private string source2_ = string.Empty;
    private string extension2_ = string.Empty;

    #endregion

    /// <summary>
    /// This is the path given to the session when it asks for its source; it is kept apart from
    /// Source, though both raise OnSourceChanged.
    /// </summary>
    private string importedSource_ = string.Empty;

    /// <summary>
    /// This stays null until InitImportSession runs.
    /// </summary>
    private ImportSession session_;

    #endregion

    #region delegates

    #region property

    public delegate void SourceChangedEventHandler( string path );

    public event SourceChangedEventHandler OnSourceChanged;


    public delegate void ExtensionChangedEventHandler( string extension );

    public event ExtensionChangedEventHandler OnExtensionChanged;


    public event SourceChangedEventHandler OnSource2Changed;

    public event ExtensionChangedEventHandler OnExtension2Changed;
    #endregion

    #region session
    public delegate void SessionFinishedEventHandler();

    public event SessionFinishedEventHandler OnSessionFinished;

    public delegate void SessionAbortedEventHandler( Status status );

    public event SessionAbortedEventHandler OnSessionAborted;

    public delegate void SessionFailedEventHandler( Status status );

    public event SessionFailedEventHandler OnSessionFailed;

    public delegate void SessionFataledEventHandler( Status status );


    public delegate void ProgressChangedEventHandler( int progress, string progressText, string topicText, string detailsText );

    public event ProgressChangedEventHandler OnProgressChanged;

    public delegate string RequestSourcePathEventHandler();

    public event RequestSourcePathEventHandler OnRequestSource;

    #endregion

    #endregion

    #region properties

    public ImportSession Session { get { return session_; } }

    List<string> displayInfo = new List<string>();

    public List<string> DisplayInfo { get { return displayInfo; } }

    public string ImportedSource
    {
      get { return importedSource_; }
      // The setter also records the path in the session summary. If InitImportSession has not run,
      // session_ is null and the setter throws before any event is raised.
      set
      {
        importedSource_ = value;
        session_.SummaryInfo.SourcePath = importedSource_;
        if ( OnSourceChanged != null )
        {
          OnSourceChanged( value );
        }
      }
    }

    public string Extension
    {
      get { return extension_; }
      set
      {
        extension_ = value;
        if ( OnExtensionChanged != null )
        {
          OnExtensionChanged( value );
        }
      }
    }

    #endregion

    public string Source
    {
      get { return source_; }
      set
      {
        source_ = value;
        if ( OnSourceChanged != null )
        {
          OnSourceChanged( value );
        }
      }
    }

    public string Source2
    {
      get { return source2_; }
      set
      {
        source2_ = value;
        if ( OnSource2Changed != null )
        {
          OnSource2Changed( value );
        }
      }
    }

    public string Extension2
    {
      get { return extension2_; }
      set
      {
        extension2_ = value;
        if ( OnExtension2Changed != null )
        {
          OnExtension2Changed( value );
        }
      }
    }

    #region methods

    /// <summary>
    /// Writes a Document root holding DateTimeGrammar, then ImportedFiles with a File named Tower
    /// for Source and one named Calls for Source2, then TimeSpan with begin and end. The file at
    /// path is created or overwritten as UTF-8 without a byte-order mark. Both file paths are read
    /// from Common.WizardBackupImportManager, not from this instance.
    /// </summary>
    public void CreateTowersImportedXML( string path, string cppDateTimeGrammar, string startTime, string endTime )
    {
      XmlTextWriter writer = new XmlTextWriter( path, new System.Text.UTF8Encoding() );
      writer.WriteStartDocument();
      writer.WriteStartElement( "Document" );

      // datetime grammar
      writer.WriteStartElement( "DateTimeGrammar" );
      // WriteString escapes markup characters, so the grammar and times are stored as plain text
      // whatever they contain.
      writer.WriteString( cppDateTimeGrammar );
      writer.WriteEndElement();

      // files
      writer.WriteStartElement( "ImportedFiles" );

      writer.WriteStartElement( "File" );
      writer.WriteAttributeString( "name", "Tower" );
      writer.WriteString( Common.WizardBackupImportManager.Source );
      writer.WriteEndElement();

      writer.WriteStartElement( "File" );
      writer.WriteAttributeString( "name", "Calls" );
      writer.WriteString( Common.WizardBackupImportManager.Source2 );
      writer.WriteEndElement();
      
      writer.WriteEndElement();

      // time span
      writer.WriteStartElement( "TimeSpan" );

      writer.WriteStartElement( "begin" );
      writer.WriteString( startTime );
      writer.WriteEndElement();

      writer.WriteStartElement( "end" );
      writer.WriteString( endTime );
      writer.WriteEndElement();

      writer.WriteEndElement();

      writer.WriteEndElement();

      // Flush and then Close write out the buffered XML and release the file handle.
      writer.Flush();
      writer.Close();
    }

    /// <summary>
    /// Each session event is relayed to this manager's event of the same kind. A fatal status is
    /// also passed on through OnSessionFailed, so subscribers cannot tell it apart from a failure.
    /// </summary>
    void HookToSessionEvents()
    {
      session_.SessionFinished +=
        new ASession.SessionFinishedEventHandler( session__SessionFinished );
      session_.SessionFailed +=
        new ASession.SessionFailedEventHandler( session__SessionFailed );
      session_.SessionFatal +=
        new ASession.SessionFatalEventHandler( session__SessionFatal );
      session_.SessionAborted +=
        new ASession.SessionAbortedEventHandler( session__SessionAborted );
      session_.ProgressChanged +=
        new ImportSession.ProgressEventHandler( session__ProgressChanged );
      session_.RequestSourcePath +=
        new ImportSession.RequestSourcePathEventHandler( session__RequestSourcePath );
    }

    /// <summary>
    /// Removing a new delegate instance works because delegates compare equal by target and method,
    /// so this detaches the handlers added in HookToSessionEvents.
    /// </summary>
    void UnhookFromSessionEvents()
    {
      session_.SessionAborted -=
        new ASession.SessionAbortedEventHandler( session__SessionAborted );
      session_.SessionFatal -=
        new ASession.SessionFatalEventHandler( session__SessionFatal );
      session_.SessionFailed -=
        new ASession.SessionFailedEventHandler( session__SessionFailed );
      session_.SessionFinished -=
        new ASession.SessionFinishedEventHandler( session__SessionFinished );
      session_.ProgressChanged -=
        new ImportSession.ProgressEventHandler( session__ProgressChanged );
      session_.RequestSourcePath -=
        new ImportSession.RequestSourcePathEventHandler( session__RequestSourcePath );
    }

    void ImportThreadFunction()
    {
      session_.Execute();
    }

    /// <summary>
    /// Execute runs on a new foreground thread, so this call returns at once while the process
    /// stays alive until the import ends.
    /// </summary>
    public void ExecuteImportSession()
    {
      System.Threading.Thread importThread = new System.Threading.Thread( new System.Threading.ThreadStart( ImportThreadFunction ) );
      importThread.Start();
    }

    /// <summary>
    /// This must run before ImportedSource is set or the session is executed, since both use the
    /// session it creates.
    /// </summary>
    public void InitImportSession( PluginInfo info )
    {
      session_ = new ImportSession( Common.Model, info, Common.Options.PluginLog, Common.Options.SerialLog );
      HookToSessionEvents();
    }

    public void StartWizardBackupImportSession( Form parentForm )
    {
       // The prompt appears only when the model has unsaved changes and its root holds at least
       // one item. Answering No returns without opening the import form, and Yes goes on without
       // saving here.
       if(Common.Model.IsDirty && ((AbstractItemModel)Common.Model.Root).SubItemsCount != 0 &&
          DialogResult.No == MessageBox.Show( Common.ResourceManager.GetString( "MessageBox.ProceedSavingData.Message" ),
                                              Common.ResourceManager.GetString( "MessageBox.ProceedSavingData.Header" ),
                                              MessageBoxButtons.YesNo,
                                              MessageBoxIcon.Warning ) )
       {

          return;
       }
       // The form is shown modally with parentForm as owner, so this method returns only after the
       // form closes.
       Form pdaImportForm = Manager.GUIFactory.CreateImportForm();
       pdaImportForm.ShowDialog( parentForm );
    }

    #endregion

    #region Evend Handlers

    private void session__SessionFinished()
    {
      if ( OnSessionFinished != null )
      {
        OnSessionFinished();
      }
    }

    private void session__SessionFailed( Status status )
    {
      if ( OnSessionFailed != null )
      {
        OnSessionFailed( status );
      }
    }

    private void session__SessionFatal( Status status )
    {
      if( OnSessionFailed != null )
      {
        OnSessionFailed( status );
      }
    }

    private void session__SessionAborted( Status status )
    {
      if ( OnSessionAborted != null )
      {
        OnSessionAborted( status );
      }
    }

    /// <summary>
    /// Splits importedSource_ for the session. For C:\data\backup.bak the extension is .bak and the
    /// path is C:\data\, with the trailing separator added here. The name is the whole path, not
    /// just the file name.
    /// </summary>
    void session__RequestSourcePath( ref string path, ref string name, ref string extension )
    {
      extension = Path.GetExtension( importedSource_ );
      path = Path.GetDirectoryName( importedSource_ ) + Path.DirectorySeparatorChar;
      name = importedSource_;
    }

    /// <summary>
    /// Passes all four values through unchanged; with no subscriber the update is dropped.
    /// </summary>
    private void session__ProgressChanged( int progress,
                                           string progressText,
                                           string topicText,
                                           string detailsText )
    {
      if ( OnProgressChanged != null )
      {
        OnProgressChanged( progress, progressText, topicText, detailsText );
      }
    }

    #endregion
  }
}
