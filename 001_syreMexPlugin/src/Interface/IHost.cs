/*
 * プラグインから見たエディタ (ホスト) です。エディタが実装し、IEffect.Initialize などで渡されます。
 */
using System.Drawing;

namespace syreMex.Plugin.Interface {
	public interface IHost {
		/// <summary>true のときエフェクトは並列処理の経路を使います</summary>
		bool MultiThread { get; }
		Size ProjectSize { get; }
		double ProjectFrameRate { get; }
		/// <summary>プロジェクトのトラックを返します</summary>
		ITimeline[] GetTimeline();
	}
}
