/*
 * Base class for file managers. It declares the IFileManager operations as abstract and owns the
 * events, which derived classes raise through the protected On helpers. The progress helper
 * returns the subscriber's Cancel flag, so a copy loop can stop; with no subscriber it returns
 * false. UnbindEvents clears handlers and is called by the finalizer and by
 * FileManagerFactory.Reset.
 */
using System;
using System.IO;

using TALDAREN.DB;

using BELVOVEX.Tools.General;

using ErrorEventArgs = BELVOVEX.Tools.General.ErrorEventArgs;

namespace TALDAREN.Controllers.Files;

internal abstract class FileManagerBase : IFileManager
{
    public abstract Guid Upload(Stream input);
    public abstract Guid Upload(byte[] buffer);
    public abstract Guid Upload(string fileName);
    public abstract byte[] Download(Guid id, uint? crc = null);
    public abstract bool Download(Guid id, string fileName, uint? crc = null);
    public abstract bool Delete(Guid id);
    public abstract string[] GetFileList();
    public abstract bool CheckConnection();
    public abstract Guid Copy(Guid id);
    public abstract FileServerType FileServerType { get; }

    public event EventHandler<ProgressEventArgs> FileProgress;
    public event EventHandler<ErrorEventArgs> Error;
    public event EventHandler FileUploading;
    public event EventHandler<ItemEventArgs<Guid>> FileUploaded;
    public event EventHandler FileDownloading;
    public event EventHandler<ItemEventArgs<byte[]>> FileDownloaded;
    public event EventHandler FileCopying;
    public event EventHandler<ItemEventArgs<Guid>> FileCopied;

    #region Constructors(1)

    protected FileManagerBase()
    {
    }
    ~FileManagerBase()
    {
        UnbindEvents();
    }


    #endregion Constructors

    #region Methods(9)


    /// <summary>
    /// One args object is shared by all handlers, so the value returned is whatever Cancel holds
    /// after the last handler has run.
    /// </summary>
    protected bool OnProgress(int progress)
    {
        if (FileProgress != null)
        {
            ProgressEventArgs args = new ProgressEventArgs(progress);
            FileProgress(this, args);
            return args.Cancel;
        }
        return false;
    }

    protected void OnError(Exception ex)
    {
        if (Error != null)
        {
            // The exception is wrapped through the ErrorEventArgs.Exception factory.
            Error(this, ErrorEventArgs.Exception(ex));
        }
    }

    protected void OnFileUploading()
    {
        if (FileUploading != null)
        {
            FileUploading(this, EventArgs.Empty);
        }
    }

    protected void OnFileUploaded(Guid id)
    {
        if (FileUploaded != null)
        {
            FileUploaded(this, new ItemEventArgs<Guid>(id));
        }
    }

    protected void OnFileDownloading()
    {
        if (FileDownloading != null)
        {
            FileDownloading(this, EventArgs.Empty);
        }
    }

    protected void OnFileDownloaded(byte[] buffer)
    {
        if (FileDownloaded != null)
        {
            FileDownloaded(this, new ItemEventArgs<byte[]>(buffer));
        }
    }

    protected void OnFileCopying()
    {
        if (FileCopying != null)
        {
            FileCopying(this, EventArgs.Empty);
        }
    }

    protected void OnFileCopied(Guid id)
    {
        if (FileCopied != null)
        {
            FileCopied(this, new ItemEventArgs<Guid>(id));
        }
    }

    /// <summary>
    /// Clears six events; FileCopying and FileCopied keep their handlers.
    /// </summary>
    public virtual void UnbindEvents()
    {
        FileProgress = null;
        Error = null;
        FileUploading = null;
        FileUploaded = null;
        FileDownloading = null;
        FileDownloaded = null;
    }

    /// <summary>
    /// Returns false here; CachedFileManager overrides it to return true.
    /// </summary>
    public virtual bool IsCached
    {
        get
        {
            return false;
        }
    }
    #endregion Methods

}
