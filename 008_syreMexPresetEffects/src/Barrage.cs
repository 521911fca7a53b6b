/*
 * Declares serializable mask-drawing data: a point record of position, brush shape, pen-or-erase
 * tool and pen size, plus shape, tool and type enums.
 */
using System;
using System.Drawing;

namespace syreMex.PresetEffects {
	[Serializable]
	struct MaskPoint {
		public Point Position;
		public PenType Figure;
		public ToolType Tool;
		public int PenSize;
	}
	
	[Serializable]
	enum PenType : int {
		Rect,
		Circle
	}
	
	[Serializable]
	enum ToolType : int {
		Pen,
		Erase
	}

	[Serializable]
	enum BarrageType : int {
		Upper,
		Downer,
		Nomal
	}
}
