// Stand-in for the teach-pendant SDK's resource manager: strings from the assembly's resources,
// images from its embedded files.
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.Robotics.Tps.Resources
{
  public class TpsResourceManager
  {
    private ResourceManager _strings;
    private Assembly _assembly;

    public TpsResourceManager(string baseName, Assembly assembly)
    {
      _strings = new ResourceManager(baseName, assembly);
      _assembly = assembly;
    }

    public string GetString(string name)
    {
      return _strings.GetString(name);
    }

    /// <summary>
    /// The embedded image whose name ends with fileName; null when there is none.
    /// </summary>
    public Image GetImage(string fileName)
    {
      foreach (string name in _assembly.GetManifestResourceNames())
      {
        if (name.EndsWith(fileName))
        {
          using (Stream stream = _assembly.GetManifestResourceStream(name))
          using (Image image = Image.FromStream(stream))
          {
            // A copy, since an image read from a stream needs the stream for its whole life.
            return new Bitmap(image);
          }
        }
      }
      return null;
    }
  }
}
