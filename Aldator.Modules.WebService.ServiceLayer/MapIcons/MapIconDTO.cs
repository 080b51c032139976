namespace Aldator.Modules.WebService.ServiceLayer.MapIcons
{
    public enum IconFileType { PNG, SVG, GIF }

    /// <summary>A map icon's metadata, kept as JSON with the icon's deployment resource.</summary>
    public class MapIconDTO
    {
        public string? IconName { get; set; }
        public IconFileType FileType { get; set; }
    }
}
