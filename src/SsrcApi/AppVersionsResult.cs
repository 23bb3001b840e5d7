/*
 * Successful result holding a Version built from major, minor and build, plus the notes text.
 */
namespace Vitesse.SsrcApi
{
    class AppVersionsResult: ApiResult
    {
        public Version Version { get; private set; }
        public string Notes { get; private set; }

        public AppVersionsResult(uint major, uint minor, uint build, string notes)
        {
            Version = new Version(major, minor, build);
            Notes = notes;
        }
    }
}
