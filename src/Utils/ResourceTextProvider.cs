using System;
using System.Reflection;
using System.Windows.Data;

namespace FenraLia.Utils
{
  /// <summary>
  /// The resource text provider.
  /// </summary>
  public class ResourceTextProvider : DataSourceProvider
  {
    #region Fields

    /// <summary>
    /// The resource uri
    /// </summary>
    private Uri resourceUri;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the resource file.
    /// </summary>
    public string ResourceFile { get; set; }

    /// <summary>
    /// Gets the resource URI.
    /// </summary>
    public Uri ResourceUri
    {
      get
      {
        // An explicitly set URI takes precedence. Otherwise a new relative URI is built from
        // ResourceFile on each read, and nothing is cached.
        if (this.resourceUri == null && !string.IsNullOrEmpty(this.ResourceFile))
        {
          return new Uri(this.ResourceFile, UriKind.Relative);
        }

        return this.resourceUri;
      }

      set
      {
        this.resourceUri = value;
      }
    }

    /// <summary>
    /// Gets or sets the resource assembly.
    /// </summary>
    public Assembly ResourceAssembly { get; set; }

    /// <summary>
    /// Gets or sets the flow document.
    /// </summary>
    /// <value>
    /// The flow document.
    /// </value>
    public System.Windows.Documents.FlowDocument FlowDocument
    {
      get
      {
        return this.GetFlowDocument();
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// When overridden in a derived class, initiates the query to get the source object.
    /// </summary>
    protected override void BeginQuery()
    {
      string retStr = null;
      // The query is driven by ResourceFile. With only ResourceUri set, the result is null.
      if (!string.IsNullOrEmpty(ResourceFile))
      {
        var uri = ResourceUri;
        // An absolute URI is passed in its full form. A relative one is passed as its original
        // text so it is parsed as relative again.
        retStr = GetResourceFileText(uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString);
      }

      // Always called, with null when the file is missing or unreadable, so the data provider's
      // query always completes.
      this.OnQueryFinished(retStr);
    }

    /// <summary>
    /// Gets the resource file text.
    /// </summary>
    /// <param name="resourceFile">The resource file.</param>
    /// <returns>The text of the resource file.</returns>
    public static string GetResourceFileText(string resourceFile)
    {
      try
      {
        // Any failure while resolving or reading the resource is swallowed and gives null.
        var aUri = new Uri(resourceFile, UriKind.RelativeOrAbsolute);
        var resInfo = System.Windows.Application.GetResourceStream(aUri);
        if (resInfo != null)
        {
          using (var sr = new System.IO.StreamReader(resInfo.Stream))
          {
            return sr.ReadToEnd();
          }
        }
      }
      catch (Exception)
      {

      }

      return null;
    }
    #endregion

    #region Flow Document

    /// <summary>
    /// Gets the flow document.
    /// </summary>
    /// <returns></returns>
    public System.Windows.Documents.FlowDocument GetFlowDocument()
    {
      if (!string.IsNullOrEmpty(this.ResourceFile))
      {
        // Uses ResourceFile only, always as a relative URI. ResourceUri is not consulted here.
        var aUri = new Uri(this.ResourceFile, UriKind.Relative);
        try
        {
          var resInfo = System.Windows.Application.GetResourceStream(aUri);
          if (resInfo != null)
          {
            var strBuilder = new System.Text.StringBuilder();
            using (var sr = new System.IO.StreamReader(resInfo.Stream))
            {
              strBuilder.Append(sr.ReadToEnd());
            }

            var para = new System.Windows.Documents.Paragraph();
            // The whole text becomes a single run in one paragraph. No markup in it is
            // interpreted.
            para.Inlines.Add(strBuilder.ToString());

            return new System.Windows.Documents.FlowDocument { Blocks = { para } };
          }
        }
        catch (Exception e)
        {
          FenraLia.RuntimeInfo.RuntimeExceptions.RaiseException(this, e);
        }
      }

      return null;
    }
    #endregion
  }
}
