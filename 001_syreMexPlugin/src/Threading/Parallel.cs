/*
 * 画素処理用の並列ループです。どのメソッドもすべての繰り返しが終わってから戻ります。
 * 呼び出し側は戻った直後にバッファを読みます。
 */
using System;
using System.Collections.Generic;

namespace syreMex.Plugin.Threading {
	public static class Parallel {
		public static void For(int fromInclusive, int toExclusive, Action<int> body) {
			System.Threading.Tasks.Parallel.For(fromInclusive, toExclusive, body);
		}

		/// <summary>
		/// i = fromInclusive から next(i) で進めながら toExclusive 未満の i について body を並列に実行します。
		/// 例えば next が i => i + 4 なら BGRA の 1 チャンネルずつを処理します。
		/// </summary>
		public static void For(int fromInclusive, int toExclusive, Action<int> body, Func<int, int> next) {
			List<int> indexes = new List<int>();
			for (int i = fromInclusive; i < toExclusive; i = next(i)) {
				indexes.Add(i);
			}
			System.Threading.Tasks.Parallel.ForEach(indexes, body);
		}

		public static void ForEach<T>(IEnumerable<T> source, Action<T> body) {
			System.Threading.Tasks.Parallel.ForEach(source, body);
		}
	}
}
