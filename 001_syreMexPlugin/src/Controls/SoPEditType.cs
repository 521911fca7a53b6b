/*
 * SizeOrPointEditControl と SizeFOrPointFEditControl が位置と大きさのどちらを編集するかを表します。
 */
namespace syreMex.Plugin.Controls
{
	public enum SoPEditType
	{
		Point,
		Size,
	}
}
