using UnityEngine;

public partial class Prompt {
	/// <summary>
	/// Lays the message out and sizes the background to the text plus padding (fractions of the
	/// font size). Each character's breakpoint is where its right edge falls as a fraction of the
	/// background's width, so it shows once the growing background has passed it.
	/// </summary>
	void ResizeBounds() {
		if (font != null)
			text.font = font;
		text.fontSize = fontSize;
		text.fontStyle = fontStyle;
		text.text = message;

		if (generator == null)
			generator = new TextGenerator();
		generator.Populate(message, text.GetGenerationSettings(Vector2.zero));
		float scale = text.pixelsPerUnit;
		Rect extents = generator.rectExtents;
		float hPad = horizontalPadding * fontSize;
		float width = extents.width / scale + 2 * hPad;
		float height = extents.height / scale + 2 * verticalPadding * fontSize;
		background.rectTransform.sizeDelta = new Vector2(width, height);
		background.rectTransform.anchoredPosition = new Vector2(-width / 2, 0);
		text.rectTransform.sizeDelta = new Vector2(width, height);

		characterPositions.Clear();
		characterBreakpoints.Clear();
		for (int i = 0; i < generator.characterCount - 1; i++) {
			UICharInfo c = generator.characters[i];
			float right = (c.cursorPos.x + c.charWidth - extents.xMin) / scale;
			characterPositions.Add(right);
			characterBreakpoints.Add((hPad + right) / width);
		}

		lastMessage = message;
		lastVerticalPadding = verticalPadding;
		lastHorizontalPadding = horizontalPadding;
	}
}
