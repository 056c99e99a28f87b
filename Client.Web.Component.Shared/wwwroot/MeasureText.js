// WebTextMeasurer: the widths in pixels of the texts, in their order, as drawn in the given CSS font.
const context = document.createElement('canvas').getContext('2d');

export function measureTextWidths(texts, font, letterSpacing) {
    context.font = font;
    context.letterSpacing = letterSpacing;
    return texts.map(text => context.measureText(text ?? '').width);
}
