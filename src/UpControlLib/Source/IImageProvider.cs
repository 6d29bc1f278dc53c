// UpControlLib: the members of the maker's control library that UPConfig calls.
namespace UpControlLib
{
	/// <summary>
	/// Has no members; GetGlobalImageProvider returns null for it.
	/// </summary>
	public interface IImageProvider
	{
	}
}
