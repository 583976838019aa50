using System.Drawing;

#nullable disable
public interface IPageContent
{
  ISettingsStore GetTitle();

  void SetImage(Bitmap image);

  void SetTitle(string title);
}
