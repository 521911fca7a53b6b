/*
 * 他のトラックを選ぶコントロールです。ホスト (既定の TimelineProperty が持つもの) の GetTimeline() のうち、
 * 指定した種類のメディアのトラックを一覧に出し、選んだトラックをカーソル位置に設定します。GetProperty は
 * そのフレームで選ばれているトラックと、取り出すフレームとしてそのフレーム自身を返します。
 * トラックの選択は補間しません。
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>トラック選択用の編集コントロール</summary>
	public class TimelineEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		string n = "";
		/// <summary>
		/// A track is listed when its Info.Type shares any flag with this value.
		/// </summary>
		MediaType type;
		TimelineProperty def;
		/// <summary>一覧の各項目に対応するトラックの番号。先頭の「なし」は -1 です</summary>
		List<int> tracks = new List<int>();
		/// <summary>コードで一覧を選び直している間は true で、ユーザーの選択として扱いません</summary>
		bool cursorChange;
		Label label1;
		ComboBox comboBox1;

		public TimelineEditControl(string name, MediaType type) : base() {
			InitializeComponent();
			n = name;
			this.type = type;
			label1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			// A pasted value keeps only the track; the host comes from def, and GetProperty builds
			// a new property with its own index as the frame.
			SetCopyMethod(property => property is TimelineProperty, property => new TimelineProperty(PropertyName, def.Host, ((TimelineProperty)property).Track, 0));
			InterpolationMode = 0;
		}

		public string PropertyName {
			get { return n; }
		}

		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				ShowTrack();
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			// The track is held from the key frame or def, while the frame is index itself.
			return new TimelineProperty(n, def.Host, ((TimelineProperty)(kf != null ? kf.Property : def)).Track, index);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (TimelineProperty)property;
			ListTracks();
		}

		private void RequestSetKey(int index) {
			SetPropertyAt(GetProperty(index), index);
		}

		/// <summary>ホストのトラックのうち、種類が合うものを一覧にします</summary>
		private void ListTracks() {
			// Clearing Items can change SelectedIndex and raise the event; the flag keeps that
			// from being taken as a choice.
			cursorChange = true;
			comboBox1.Items.Clear();
			tracks.Clear();
			// なし and -1 are added together so comboBox1 item i matches tracks[i].
			comboBox1.Items.Add("なし");
			tracks.Add(-1);
			// Without a host, only なし is listed.
			ITimeline[] tls = def.Host != null ? def.Host.GetTimeline() : new ITimeline[0];
			for (int i = 0; i < tls.Length; i++) {
				if ((tls[i].Info.Type & type) != 0) {
					// Shown numbers are 1-based and stored ones 0-based, and skipped tracks keep
					// their numbers: i = 2 shows トラック 3 and stores 2.
					comboBox1.Items.Add("トラック " + (i + 1));
					tracks.Add(i);
				}
			}
			cursorChange = false;
			ShowTrack();
		}

		/// <summary>カーソル位置で選ばれているトラックを表示します。一覧にないトラックなら何も選びません</summary>
		private void ShowTrack() {
			cursorChange = true;
			// A track not in the list gives IndexOf -1, which clears the selection.
			comboBox1.SelectedIndex = tracks.IndexOf(((TimelineProperty)GetProperty(CursorPoint)).Track);
			cursorChange = false;
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
			// Ignores the cleared selection (-1), which has no entry in tracks.
			if (!cursorChange && comboBox1.SelectedIndex >= 0) {
				SetProperty(new TimelineProperty(n, def.Host, tracks[comboBox1.SelectedIndex], CursorPoint));
			}
		}

		/// <summary>開くたびにホストのトラックを読み直します</summary>
		private void comboBox1_DropDown(object sender, EventArgs e) {
			ListTracks();
		}

		private void InitializeComponent() {
			this.label1 = new Label();
			this.comboBox1 = new ComboBox();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer1.Panel1.Controls.Add(this.comboBox1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Left;
			this.label1.Name = "label1";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			this.label1.Width = 80;
			// 
			// comboBox1
			// 
			this.comboBox1.Dock = DockStyle.Fill;
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBox1.DropDown += new EventHandler(this.comboBox1_DropDown);
			// 
			// TimelineEditControl
			// 
			this.Name = "TimelineEditControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
