namespace ESRI.ArcGIS.Video.Integration.FileMenu.Model
{
    /// <summary>
    /// FileMenuHandler delegate
    /// </summary>
    public delegate void FileMenuHandler(object sender, FileMenuEventArgs args);
}
