using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Video.Common.Text
{
  /// <summary>
  /// Yields each CSV line as an array of fields. It owns the reader and closes it on Dispose. Each
  /// enumeration starts again from the top when the stream can seek.
  /// </summary>
  public class CsvEnumerator :IDisposable, IEnumerable<string[]>
  {
    #region Private Members

    private bool disposed;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of CsvEnumerator.
    /// </summary>
    /// <param name="stream">The stream from which to read the CSV data.</param>
    public CsvEnumerator(Stream stream)
    {
      if (stream == null) throw new NullReferenceException("Stream is null.");
      Reader = new StreamReader(stream);
      Initialize();
    }

    /// <summary>
    /// Creates a new instance of CsvEnumerator.
    /// </summary>
    /// <param name="reader">The StreamReader from which to read the CSV data.</param>
    public CsvEnumerator(StreamReader reader)
    {
      if (reader == null) throw new NullReferenceException("reader is null.");
      Reader = reader;
      Initialize();
    }

    /// <summary>
    /// Creates a new instance of CsvEnumerator.
    /// </summary>
    /// <param name="file">The file from which to read the CSV data.</param>
    public CsvEnumerator(FileInfo file)
    {
      if (file == null) throw new NullReferenceException("file is null.");
      Reader = file.OpenText();
      Initialize();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the parser.
    /// </summary>
    private void Initialize()
    {
      // Group 1 holds the first field, and each later field is one capture of group 2. Quoted
      // fields keep their surrounding quotes and their doubled quotes. Example: a,"b,c",d gives a,
      // "b,c" and d.
      LineParser = new Regex("(\"(?:[^\"]|\"\")*\"|[^,]*)(?:,(\"(?:[^\"]|\"\")*\"|[^,]*))*");
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the Stream from which to read the CSV file.
    /// </summary>
    private StreamReader Reader { get; set; }

    /// <summary>
    /// Gets or sets the Regex for line parsing.
    /// </summary>
    private Regex LineParser { get; set; }

    #endregion

    #region IDisposable

    ~CsvEnumerator()
    {
      Dispose(false);
    }

    /// <summary>
    /// Disposes of the CsvEnumerator.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes of the CsvEnumerator.
    /// </summary>
    /// <param name="disposing">The Boolean flag indicating whether to dispose of the resource.</param>
    protected virtual void Dispose(bool disposing)
    {
      // Only an explicit Dispose closes the reader. The finalizer path just sets the flag, because
      // the reader may already have been finalized by then.
      if (!disposed)
        if (disposing)
          if (Reader != null)
            Reader.Close();
      disposed = true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Closes the StreamReader.
    /// </summary>
    public void Close()
    {
      Dispose();
    }

    #endregion

    #region IEnumerable

    /// <summary>
    /// Gets an IEnumerator for the CSV file.
    /// </summary>
    /// <returns>The IEnumerator instance.</returns>
    public IEnumerator<string[]> GetEnumerator()
    {
      // Rewinding lets the same instance be enumerated again. DiscardBufferedData drops text the
      // reader had already buffered, so reading really restarts at 0. A non-seekable stream
      // carries on from where the last pass stopped.
      if (Reader.BaseStream.CanSeek)
      {
        Reader.BaseStream.Position = 0;
        Reader.DiscardBufferedData();
      }
      string line;
      while ((line = Reader.ReadLine()) != null)
      {
        Match match = LineParser.Match(line);
        // Every field pattern can match empty text, so an empty line still matches and yields one
        // empty field.
        if (!match.Success) continue;
        IEnumerable<string> items = new[] { match.Groups[1].Value };
        // Group 2 succeeds only when the line holds at least one comma.
        if (match.Groups[2].Success)
          items = Enumerable.Concat(items, from c in match.Groups[2].Captures.Cast<Capture>() select c.Value);
        yield return items.ToArray();
      }
    }

    /// <summary>
    /// Gets an IEnumerator for the CSV file.
    /// </summary>
    /// <returns>The IEnumerator instance.</returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
