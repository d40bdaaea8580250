namespace Lormezo.Core
{
    /// <summary>
    /// The features that a licence switches on, one bit each in License.Features.
    /// </summary>
    public enum LicenseFeatures : ulong
    {
    }
}
