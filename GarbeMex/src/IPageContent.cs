/*
 * Page content that gives media info and sets a thumbnail from a bitmap or a title.
 */
using System.Drawing;

#nullable disable
public interface IPageContent
{
  ISettingsStore GetMediaInfo();

  void SetThumbnail(Bitmap image);

  void SetThumbnail(string title);
}
