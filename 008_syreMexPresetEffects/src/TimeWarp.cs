/*
 * Replaces the current frame with frames read from the timeline track that carries this effect, at
 * the position held by the speed property, optionally stacking several frames into a trail or
 * interpolating between two. The first call finds that track by reflection: it asks each timeline
 * for its effect entries and matches the entry whose ef field holds this instance, caching the
 * track, the entry and its enable field. Each later call switches that entry's enable field off
 * while frames are fetched and restores it in a finally block. If the search fails while the
 * effect is enabled, a message is shown and err makes every later call return the input unchanged.
 * Except when it returns the input unchanged, the method disposes the input and returns a new
 * bitmap.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Size = System.Drawing.Size;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using ColorMatrix = System.Drawing.Imaging.ColorMatrix;
using ImageAttributes = System.Drawing.Imaging.ImageAttributes;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Collections.Generic;

namespace syreMex.PresetEffects
{
	/// <summary>
	/// タイムワープ
	/// </summary>
	public class TimeWarp : IEffect
	{

		/// <summary>
		/// Timeline whose effect list holds this instance; null until the reflection search
		/// succeeds, after which the search is skipped.
		/// </summary>
		private ITimeline track;
		/// <summary>
		/// Field named enable on the effect entry type, read and written on thisEffect around each
		/// frame fetch.
		/// </summary>
		private FieldInfo enableField;
		/// <summary>
		/// Entry object returned by GetEffect whose ef field refers to this instance.
		/// </summary>
		private object thisEffect;
		private IHost ho;
		/// <summary>
		/// Set once the search fails while the effect is enabled and never cleared, so processing
		/// stays off for this instance.
		/// </summary>
		bool err;

		/// <summary>
		/// すべてのプラグインに実装が必要なプロパティ／メソッドです。
		/// </summary>
		public string PluginName
		{
			get
			{
				return "タイムワープ";
			}
		}

		/// <summary>
		/// プラグインの種類。
		/// </summary>
		public string Category
		{
			get
			{
				return "時間";
			}
		}

		/// <summary>
		/// プリセットで使用できるかを返します。
		/// </summary>
		public bool PresetProperty
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// エフェクトが適用できるオブジェクトの種類。
		/// </summary>
		public MediaType CorrespondingType
		{
			get
			{
				return MediaType.Image | MediaType.Video;
			}
		}

		/// <summary>
		/// プラグインが読み込まれたときに呼ばれます。初期化を行います。
		/// </summary>
		/// <param name="info">エフェクトが適用される<see cref="MediaInfo"/></param>
		/// <param name="host"><see cref="syreMex.Plugin.Interface.IHost"/>が使用できます。</param>
		public void Initialize(IHost host, MediaInfo info)
		{
			ho = host;
		}

		/// <summary>
		/// このプラグインで使用するプロパティの<see cref="IPropertyEditControl"/>を返します。
		/// </summary>
		/// <returns>プロパティ編集コントロール</returns>
		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[]{
				new TimeWarpEditControl("スピード"),
				new BooleanEditControl("フレームブレンド"),
				new SelectableEditControl("重ね順"),
				new BooleanEditControl("エフェクト"),
				new BooleanEditControl("有効"),
			};
		}

		/// <summary>
		/// このプラグインにおける<see cref="IEffectProperty"/>のデフォルト値を返します。
		/// プラグインの初期化などに使用されます。
		/// </summary>
		/// <returns>デフォルトのプロパティ</returns>
		public IEffectProperty[] GetDefaultProperty()
		{
			// Layer order index 1, the second option, paints the current frame last in the trail;
			// enabled defaults to true.
			return new IEffectProperty[]{
				new TimeWarpProperty("スピード", 1.0f),
				new BooleanProperty("フレームブレンド", true),
				new SelectableProperty("重ね順", new string[]{"前", "後ろ"}, 1),
				new BooleanProperty("エフェクト", false),
				new BooleanProperty("有効", true),
			};
		}

		/// <summary>
		/// 映像エフェクトの場合は、このメソッドが毎時間呼ばれることになります。
		/// そこに登録すると処理が実行されるようになります。
		/// </summary>
		/// <param name="image">エフェクトの対象となる画像</param>
		/// <param name="property">このクラスの<see cref="GetDefaultProperty()"/>で返していたプロパティ。値は元に戻されます。</param>
		/// <returns>エフェクトが適用された後の画像</returns>
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			// After a failed track search this short-circuits before reading properties or
			// touching the timeline.
			if(err){
				return image;
			}
			#region -エフェクトプロパティ-
			// Fallbacks for absent properties are layer order 0 and the blend, effect and enabled
			// flags all false.
			int z = 0;
			TimeWarpProperty tp = null;
			bool fb = false, e = false, en = false;
			for (int i = 0; i < property.Length; i++)
			{
				switch (property[i].PropertyName)
				{
					case "スピード":
						tp = (TimeWarpProperty)property[i];
						break;
					case "フレームブレンド":
						fb = ((BooleanProperty)property[i]).TypeSafeValue;
						break;
					case "重ね順":
						z = ((SelectableProperty)property[i]).TypeSafeValue;
						break;
					case "エフェクト":
						e = ((BooleanProperty)property[i]).TypeSafeValue;
						break;
					case "有効":
						en = ((BooleanProperty)property[i]).TypeSafeValue;
						break;
				}
			}

			#endregion
			if (track == null)
			{
				// Searches every timeline for the entry holding this instance; GetEffect is found
				// by name on the first timeline's type and reused, as are the ef and enable fields
				// found on the first entry's type.
				ITimeline[] ts = ho.GetTimeline();
				MethodInfo geff = null;
				FieldInfo ef = null;
				for (int j = 0; j < ts.Length; j++)
				{
					if (geff == null)
					{
						MethodInfo[] mis = ts[j].GetType().GetMethods();
						for (int i = 0; i < mis.Length; i++)
						{
							if ("GetEffect".Equals(mis[i].Name))
							{
								geff = mis[i];
								break;
							}
						}
					}
					Array es = (Array)geff.Invoke(ts[j], null);
					es.GetLength(0);
					for (int i = 0; i < es.GetLength(0); i++)
					{
						if (ef == null)
						{
							// Instance fields of any visibility are searched so non-public ef and
							// enable are found; the loop stops once both are set.
							FieldInfo[] fis = es.GetValue(i).GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
							for (int j2 = 0; j2 < fis.Length; j2++)
							{
								if ("ef".Equals(fis[j2].Name))
								{
									ef = fis[j2];
								}
								else if ("enable".Equals(fis[j2].Name))
								{
									enableField = fis[j2];
								}
								if (ef != null && enableField != null)
									break;
							}
						}
						object ef1 = ef.GetValue(es.GetValue(i));
						// Reference comparison picks out this exact instance even when several
						// TimeWarp effects exist on the timelines.
						if (ef1 == this)
						{
							track = ts[j];
							thisEffect = es.GetValue(i);
							break;
						}
					}
					if (track != null)
						break;
				}
			}
			float pos;
			// Frames are only read when the track is known and the enabled property is true.
			if (track != null && en != false)
			{
				// Saves the entry's own enable value, then switches it off while frames are
				// fetched below; the finally restores it on every exit.
				bool a = (bool)enableField.GetValue(thisEffect);
				enableField.SetValue(thisEffect, false);
				try
				{
					// Speed-property position made track-relative; outside StartPoint..EndPoint a
					// blank image of the input size from PluginUtils.NullImage is returned.
					pos = tp.Position - track.MediaPosition;
					#region -値が範囲内にいるか？-
					if (pos >= track.StartPoint && pos <= track.EndPoint)
					{
						#region -リアルタイム-
						// Realtime positions skip blending and range checks and read the frame at
						// the truncated absolute position.
						if (!tp.RealTime)
						{
						#endregion
							#region -フレームブレンドが必要な場合-
							// Blending needs the option on and a nonzero speed; zero speed falls
							// through to the single-frame read below.
							if (fb && !(tp.Speed == 0))
							{
								Size original = image.Size;
								// The input is disposed here and only its size kept; every path
								// below returns a newly built bitmap.
								image.Dispose();
								int fp = (int)tp.Position;
								// 1を超えている＝補完する必要がある
								if (tp.Speed > 1 || tp.Speed < -1)
								{
									// 残像を作る
									Bitmap b2 = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
									// Trail case for speeds beyond ±1: consecutive frames are
									// stacked into b2 with rising opacity set through Matrix33,
									// the alpha entry of an otherwise identity colour matrix.
									Graphics g2 = Graphics.FromImage(b2);
									try
									{
										ImageAttributes attrib = new ImageAttributes();
										try
										{
											ColorMatrix matrix = new ColorMatrix();
											matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = matrix.Matrix33 = matrix.Matrix44 = 1f;
											if (tp.Speed > 0)
											{
												// Example, if Util.Ceiling(2.5) returns 3: alstep is
												// 1/3, and k = 2, 1, 0 draws frames fp-2, fp-1, fp
												// at alpha 1/3, 2/3 and 1.
												int steps = Util.Ceiling(tp.Speed);
												float alstep = 1f / steps;
												// 適用する色調のアルファ
												if (z == 1)
												{
													// Layer order 1 paints the oldest frame first, so
													// the fully opaque current frame ends on top; frames
													// whose track-relative index passes EndPoint are
													// skipped.
													for (int k = steps - 1; k >= 0; k--)
													{
														if (track.EndPoint < fp - k - track.MediaPosition)
														{
															continue;
														}
														matrix.Matrix33 = alstep * (steps - k);
														attrib.SetColorMatrix(matrix);
														// 絵を描画
														AnchorImage im = track.GetImage(fp - k, e);
														try
														{
															g2.DrawImage(im.Image, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
														}
														finally
														{
															if (im != null)
																im.Dispose();
														}
														attrib.ClearColorMatrix();
													}
												}
												else
												{
													// Other layer order: the same frames and alphas are
													// gathered, reversed and painted current-first, so
													// fainter older frames lie over it; each bitmap is
													// disposed right after drawing.
													List<KeyValuePair<float, Bitmap>> bs = new List<KeyValuePair<float, Bitmap>>();
													for (int k = steps - 1; k >= 0; k--)
													{
														if (track.EndPoint >= fp - k - track.MediaPosition)
														{
															// 適用する色調のアルファ
															bs.Add(new KeyValuePair<float, Bitmap>(
																alstep * (steps - k),
																track.GetImage(fp - k, e).Image
															));
														}
													}
													bs.Reverse();
													for (int k = 0; k < bs.Count; k++)
													{
														matrix.Matrix33 = bs[k].Key;
														attrib.SetColorMatrix(matrix);
														// 絵を描画
														g2.DrawImage(bs[k].Value, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
														attrib.ClearColorMatrix();
														bs[k].Value.Dispose();
													}
												}
											}
											else
											{
												// Negative speeds draw frames fp+k for k from
												// steps+1 up to 0; e.g. if Util.Ceiling(-2.5)
												// returns -2, alstep is 1/2 and frames fp-1 and fp
												// get alpha 1/2 and 1.
												int steps = Util.Ceiling(tp.Speed);
												float alstep = 1f / -steps;
												if (z == 1)
												{
													for (int k = steps + 1; k <= 0; k++)
													{
														// A frame is drawn only if fp is at or before
														// EndPoint and fp+k at or after StartPoint, both
														// track-relative.
														if (track.EndPoint >= fp - track.MediaPosition && track.StartPoint <= fp + k - track.MediaPosition)
														{
															matrix.Matrix33 = alstep * (k - steps);
															attrib.SetColorMatrix(matrix);
															AnchorImage im3 = track.GetImage(fp + k, e);
															try
															{
																g2.DrawImage(im3.Image, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
															}
															finally
															{
																if (im3 != null)
																	im3.Dispose();
															}
															attrib.ClearColorMatrix();
														}
													}
												}
												else
												{
													List<KeyValuePair<float, Bitmap>> bs = new List<KeyValuePair<float, Bitmap>>();
													for (int k = steps + 1; k <= 0; k++)
													{
														if (track.EndPoint >= fp - track.MediaPosition && track.StartPoint <= fp + k - track.MediaPosition)
														{
															bs.Add(new KeyValuePair<float, Bitmap>(
																alstep * (k - steps),
																track.GetImage(fp + k, e).Image
															));
														}
													}
													bs.Reverse();
													for (int k = 0; k < bs.Count; k++)
													{
														matrix.Matrix33 = bs[k].Key;
														attrib.SetColorMatrix(matrix);
														// 絵を描画
														g2.DrawImage(bs[k].Value, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
														attrib.ClearColorMatrix();
														bs[k].Value.Dispose();
													}
												}
											}
										}
										finally
										{
											if (attrib != null) attrib.Dispose();
										}
									}
									finally
									{
										if (g2 != null) g2.Dispose();
									}
									// b2 outlives the finally blocks, which dispose only the
									// Graphics and ImageAttributes.
									return b2;
								}
								// Interpolation case for speeds within ±1: the two frames around
								// the fractional position are drawn into separate layers with
								// complementary alphas and then blended.
								Bitmap b = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
								try
								{
									ImageAttributes attrib = new ImageAttributes();
									try
									{
										int first = ((int)Math.Truncate((double)tp.Position));
										// Example: position 12.25 gives first 12 and add 0.25, so
										// frame 12 is drawn at alpha 0.75 and frame 13 at 0.25.
										float add = (tp.Position - first);
										// ↓小数点以下を取得
										ColorMatrix matrix = new ColorMatrix();
										matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = matrix.Matrix33 = matrix.Matrix44 = 1f;
										matrix.Matrix33 = 1 - add;
										attrib.SetColorMatrix(matrix);
										Bitmap sred = null;
										Graphics g = Graphics.FromImage(b);
										try
										{
											// 位置(first)
											AnchorImage im = track.GetImage(first, e);
											try
											{
												g.DrawImage(im.Image, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
											}
											finally
											{
												if (im != null)
													im.Dispose();
											}
											attrib.ClearColorMatrix();
											// Snapshot of the first layer, taken before b is
											// cleared and reused for the second frame.
											sred = (Bitmap)b.Clone();
											// 位置(first + 1)
											int next = first + 1;
											matrix.Matrix33 = add;
											attrib.SetColorMatrix(matrix);
											g.Clear(System.Drawing.Color.Transparent);
											// A next frame past the track's end is replaced by the
											// last frame, with EndPoint converted back to an
											// absolute position.
											if (next - track.MediaPosition > track.EndPoint)
											{
												AnchorImage im2 = track.GetImage(track.EndPoint + track.MediaPosition, e);
												try
												{
													g.DrawImage(im2.Image, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
												}
												finally
												{
													if (im2 != null)
														im2.Dispose();
												}
											}
											else
											{
												AnchorImage im1 = track.GetImage(next, e);
												try
												{
													g.DrawImage(im1.Image, new System.Drawing.Rectangle(new System.Drawing.Point(), original), 0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attrib);
												}
												finally
												{
													if (im1 != null)
														im1.Dispose();
												}
											}
										}
										finally
										{
											if (g != null) g.Dispose();
										}
										// The blend result is computed before the outer finally
										// disposes b; the host's MultiThread flag picks the
										// multithreaded variant.
										if (ho.MultiThread)
											return BitmapBlendMT.Blend(sred, b, -1, 100.0f);
										else
											return BitmapBlend.Blend(sred, b, -1, 100.0f);
									}
									finally
									{
										if (attrib != null) attrib.Dispose();
									}
								}
								finally
								{
									if (b != null) b.Dispose();
								}
							}
							#endregion
							// Unblended read: track-relative index of the truncated position,
							// returned if inside the track, otherwise a blank image of the input
							// size.
							int num = (int)tp.Position - track.MediaPosition;
							if (track.EndPoint >= num && num >= track.StartPoint)
							{
								image.Dispose();
								return track.GetImage(num + track.MediaPosition, e).Image;
							}
							else
							{
								Size s = image.Size;
								image.Dispose();
								return PluginUtils.NullImage(s);
							}
						#region -リアルタイム-
						}
						else
						{
							#region -補完なし-
							image.Dispose();
							return track.GetImage((int)tp.Position, e).Image;
							#endregion
						}
						#endregion
					}
					else
					{
						Size s = image.Size;
						image.Dispose();
						return PluginUtils.NullImage(s);
					}
					#endregion
				}
				finally
				{
					// Restores the enable value saved before the frame fetches.
					enableField.SetValue(thisEffect, a);
				}
			}
			else
			{
				// A missing track is only reported while the effect is enabled; when disabled, the
				// image passes through and the search runs again on the next call.
				if (en)
				{
					MessageBox.Show("タイムラインが見つかりませんでした。タイムワープを停止します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					err = true;
				}
				return image;
			}
		}

		/// <summary>
		/// Not supported; audio processing throws too, matching a CorrespondingType of Image and
		/// Video only.
		/// </summary>
		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new NotSupportedException();
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new NotSupportedException();
		}

		public void Dispose()
		{
		}
	}
}
