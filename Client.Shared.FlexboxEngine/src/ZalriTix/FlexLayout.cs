using System;
using System.Collections.Generic;

namespace Client.Shared.FlexboxEngine.ZalriTix
{
    /// <summary>
    /// The flexbox algorithm of CSS Flexible Box Layout Level 1 (section numbers below are its), on border-box sizes
    /// and physical edges; NaN means "not known". Where the spec leaves room, it does what Chromium does (checked on
    /// randomly generated trees). Left out: baseline alignment (it falls back to flex-start); an item with an aspect
    /// ratio takes its cross size from the ratio instead of stretching. A measured leaf's min-content width is what
    /// it measures when given at most 0; the root, when its size is auto, fills the viewport less its margins.
    /// </summary>
    internal static class FlexLayout
    {
        private const float Epsilon = 0.001f;

        private sealed class Item
        {
            public Node Node = null!;
            public readonly float[] M = new float[4];
            public readonly bool[] AutoM = new bool[4];
            public Align Align;
            public float MainStyle, Grow, Shrink, Basis, InnerBasis, Hypo, Target, Violation, Cross, CrossStyle, CrossDef;
            public float MinMain, MaxMain, MinCross, MaxCross, MarginMain, MarginCross, MainPos, CrossPos;
            public bool Frozen, Stretch;
        }

        internal static void Run(Node root, float width, float height, Direction direction)
        {
            ClearCaches(root);
            if (direction is not (Direction.Ltr or Direction.Rtl)) direction = Direction.Ltr;
            var s = root.NodeStyle;
            if (s._display == Display.None) { Zero(root); return; }
            var m = new float[4];
            Margins(s, width, m, null);
            // An auto root fills the viewport (less its margins), unless its aspect ratio derives that side.
            float ratio = Ratio(s), w = s._dimensions[0].Resolve(width), h = s._dimensions[1].Resolve(height);
            if (!Def(w) && Def(width) && !(Def(ratio) && Def(h))) w = width - m[0] - m[2];
            if (!Def(h) && Def(height) && !(Def(ratio) && Def(w))) h = height - m[1] - m[3];
            Compute(root, w, h, float.NaN, float.NaN, width, height, direction, true);
            m.CopyTo(root._margin, 0);
            root._left = m[0] + Relative(s, direction == Direction.Rtl ? 2 : 0, width);
            root._top = m[1] + Relative(s, 1, height);
        }

        /// <summary>
        /// Sizes <paramref name="n"/> and, when <paramref name="perform"/>, lays out its subtree. kw/kh are known
        /// border-box sizes (NaN: from style or content); aw/ah bound an unknown size from above (NaN: unbounded);
        /// ownerW/ownerH are what percentages resolve against.
        /// </summary>
        private static (float W, float H) Compute(Node n, float kw, float kh, float aw, float ah, float ownerW, float ownerH,
            Direction parentDir, bool perform, bool intrinsic = false, bool definiteH = true)
        {
            var key = (kw, kh, aw, ah, ownerW, ownerH, parentDir, intrinsic, definiteH);
            if (!perform && n._cache != null && n._cache.TryGetValue(key, out var hit)) return hit;

            var s = n.NodeStyle;
            var dir = s._direction is Direction.Ltr or Direction.Rtl ? s._direction : parentDir;
            var pad = new float[4];
            var bor = new float[4];
            var pb = new float[4];
            for (int e = 0; e < 4; e++)
            {
                pad[e] = MathF.Max(0, Or0(s._padding[e].Resolve(ownerW)));
                bor[e] = MathF.Max(0, Or0(s._border[e].Resolve(ownerW)));
                pb[e] = pad[e] + bor[e];
            }
            // Intrinsic: the content's own size, for a flex base size, not bound by the node's sizes or min and max.
            var (minW, maxW) = intrinsic ? (pb[0] + pb[2], float.NaN) : Bounds(s, 0, ownerW, pb[0] + pb[2]);
            var (minH, maxH) = intrinsic ? (pb[1] + pb[3], float.NaN) : Bounds(s, 1, ownerH, pb[1] + pb[3]);
            if (!Def(kw) && !intrinsic) kw = s._dimensions[0].Resolve(ownerW);
            if (!Def(kh) && !intrinsic) kh = s._dimensions[1].Resolve(ownerH);
            if (Def(kw)) kw = Clamp(kw, minW, maxW);
            if (Def(kh)) kh = Clamp(kh, minH, maxH);
            float ratio = Ratio(s);
            if (Def(ratio) && Def(kw) && !Def(kh)) kh = Clamp(kw / ratio, minH, maxH);
            else if (Def(ratio) && Def(kh) && !Def(kw)) kw = Clamp(kh * ratio, minW, maxW);
            if (perform)
            {
                pad.CopyTo(n._padding, 0);
                bor.CopyTo(n._border, 0);
            }

            (float W, float H) r;
            if (!perform && Def(kw) && Def(kh)) r = (kw, kh);
            else if (n._measure != null) r = MeasureLeaf(n, kw, kh, aw, ah, pb, minW, maxW, minH, maxH);
            else r = LayoutChildren(n, s, dir, kw, kh, aw, pb, bor, minW, maxW, minH, maxH, perform, definiteH);

            if (perform) { n._width = r.W; n._height = r.H; }
            (n._cache ??= new())[key] = r;
            return r;
        }

        private static (float, float) MeasureLeaf(Node n, float kw, float kh, float aw, float ah, float[] pb, float minW, float maxW, float minH, float maxH)
        {
            if (Def(kw) && Def(kh)) return (kw, kh);
            float pbW = pb[0] + pb[2], pbH = pb[1] + pb[3];
            float iw = Def(kw) ? kw - pbW : aw - pbW, ih = Def(kh) ? kh - pbH : ah - pbH;
            var wm = Def(kw) ? MeasureMode.Exactly : Def(aw) ? MeasureMode.AtMost : MeasureMode.Undefined;
            var hm = Def(kh) ? MeasureMode.Exactly : Def(ah) ? MeasureMode.AtMost : MeasureMode.Undefined;
            var size = n._measure!(n, Def(iw) ? MathF.Max(0, iw) : float.NaN, wm, Def(ih) ? MathF.Max(0, ih) : float.NaN, hm);
            return (Def(kw) ? kw : Clamp(MathF.Max(0, Or0(size.Width)) + pbW, minW, maxW),
                    Def(kh) ? kh : Clamp(MathF.Max(0, Or0(size.Height)) + pbH, minH, maxH));
        }

        private static (float, float) LayoutChildren(Node n, Style s, Direction dir, float kw, float kh, float aw,
            float[] pb, float[] bor, float minW, float maxW, float minH, float maxH, bool perform, bool definiteH)
        {
            // Axes: a row's main axis runs from the left, reversed by row-reverse and by RTL; a column's cross axis
            // runs from the left, reversed by RTL; wrap-reverse reverses the cross axis.
            bool isRow = s._flexDirection is FlexDirection.Row or FlexDirection.RowReverse;
            bool reverse = s._flexDirection is FlexDirection.RowReverse or FlexDirection.ColumnReverse;
            bool mainRev = reverse ^ (isRow && dir == Direction.Rtl);
            bool crossRev = (s._flexWrap == Wrap.WrapReverse) ^ (!isRow && dir == Direction.Rtl);
            int ms = isRow ? (mainRev ? 2 : 0) : (mainRev ? 3 : 1), me = (ms + 2) % 4;
            int cs = isRow ? (crossRev ? 3 : 1) : (crossRev ? 2 : 0), ce = (cs + 2) % 4;
            float M(float w, float h) => isRow ? w : h;
            float C(float w, float h) => isRow ? h : w;

            float pbW = pb[0] + pb[2], pbH = pb[1] + pb[3];
            float innerW = Def(kw) ? MathF.Max(0, kw - pbW) : float.NaN, innerH = Def(kh) ? MathF.Max(0, kh - pbH) : float.NaN;
            float availW = Def(innerW) ? innerW : Def(aw) ? MathF.Max(0, aw - pbW) : float.NaN;
            // Only a width is fit to the space available (fit-content); an auto height is its content's.
            float availH = innerH;
            float innerMain = M(innerW, innerH), innerCross = C(innerW, innerH), availMain = M(availW, availH), availCross = C(availW, availH);
            // Percentages of the height resolve only against a definite one (9.8); a content-sized height is known, not definite.
            float pctH = definiteH ? innerH : float.NaN;
            float pbMain = M(pbW, pbH), pbCross = C(pbW, pbH);
            float minMain = M(minW, minH) - pbMain, maxMain = M(maxW, maxH) - pbMain, minCross = C(minW, minH) - pbCross, maxCross = C(maxW, maxH) - pbCross;
            float gapMain = MathF.Max(0, Or0(isRow ? s._columnGap.Resolve(innerW) : s._rowGap.Resolve(pctH)));
            float gapCross = MathF.Max(0, Or0(isRow ? s._rowGap.Resolve(pctH) : s._columnGap.Resolve(innerW)));
            bool multiLine = s._flexWrap != Wrap.NoWrap;

            // 9.1-9.2: collect the flex items and their flex base sizes and hypothetical main sizes.
            var items = new List<Item>();
            var absolute = new List<Node>();
            foreach (var child in n._children)
            {
                var c = child.NodeStyle;
                if (c._display == Display.None) { if (perform) Zero(child); continue; }
                if (c._positionType == PositionType.Absolute) { absolute.Add(child); continue; }
                var it = new Item { Node = child, Grow = c._flexGrow > 0 ? c._flexGrow : 0, Shrink = c._flexShrink > 0 ? c._flexShrink : 0 };
                Margins(c, innerW, it.M, it.AutoM);
                it.Align = c._alignSelf == Align.Auto ? s._alignItems : c._alignSelf;
                it.MarginMain = it.M[ms] + it.M[me];
                it.MarginCross = it.M[cs] + it.M[ce];
                float cpbW = ChildPaddingBorder(c, innerW, 0), cpbH = ChildPaddingBorder(c, innerW, 1);
                var (mnW, mxW) = Bounds(c, 0, innerW, cpbW);
                var (mnH, mxH) = Bounds(c, 1, pctH, cpbH);
                (it.MinMain, it.MaxMain, it.MinCross, it.MaxCross) = isRow ? (mnW, mxW, mnH, mxH) : (mnH, mxH, mnW, mxW);
                float mainStyle = it.MainStyle = isRow ? c._dimensions[0].Resolve(innerW) : c._dimensions[1].Resolve(pctH);
                it.CrossStyle = isRow ? c._dimensions[1].Resolve(pctH) : c._dimensions[0].Resolve(innerW);
                // 9.4.11: stretch applies to an auto cross size (an unresolvable percentage is not auto) without auto margins.
                float ratio = Ratio(c);
                bool stretchable = it.Align == Align.Stretch && !it.AutoM[cs] && !it.AutoM[ce] && c._dimensions[isRow ? 1 : 0].Unit is Unit.Auto or Unit.Undefined;
                it.Stretch = stretchable && !Def(ratio);
                bool stretched = !multiLine && stretchable && Def(innerCross);
                it.CrossDef = Def(it.CrossStyle) ? it.CrossStyle : stretched && it.Stretch ? innerCross - it.MarginCross : float.NaN;
                if (Def(it.CrossDef)) it.CrossDef = Clamp(it.CrossDef, it.MinCross, it.MaxCross);
                float crossForRatio = Def(it.CrossDef) ? it.CrossDef : stretched ? Clamp(innerCross - it.MarginCross, it.MinCross, it.MaxCross) : float.NaN;
                float basis = c._flexBasis.Resolve(M(innerW, pctH));
                if (!Def(basis)) basis = mainStyle;
                if (!Def(basis) && Def(ratio) && Def(crossForRatio)) basis = isRow ? crossForRatio * ratio : crossForRatio / ratio;
                // 9.2.3.E: a content basis is the max-content main size, the cross axis being fit-content.
                float ac = availCross - it.MarginCross;
                float ContentMain()
                {
                    var sz = Compute(child, isRow ? float.NaN : it.CrossDef, isRow ? it.CrossDef : float.NaN,
                        isRow ? float.NaN : ac, isRow ? ac : float.NaN, innerW, pctH, dir, false, intrinsic: true);
                    return M(sz.W, sz.H);
                }
                if (!Def(basis)) basis = ContentMain();
                // 4.5: a non-scrolling item's automatic minimum main size is its content size, capped by its
                // specified size and its max size (min-content along a row, the content height down a column).
                if (AutoMin(c, isRow ? 0 : 1))
                {
                    float content = isRow ? ContentWidth(child, false) + cpbW : ContentMain();
                    it.MinMain = MathF.Max(it.MinMain, MinDef(MinDef(content, mainStyle), it.MaxMain));
                }
                it.Basis = MathF.Max(basis, M(cpbW, cpbH));
                it.InnerBasis = it.Basis - M(cpbW, cpbH);
                it.Hypo = Clamp(it.Basis, it.MinMain, it.MaxMain);
                items.Add(it);
            }

            // 9.2.4: an indefinite main size comes from the content: an auto width is fit-content, an auto height
            // holds all the items on one line; both within the min and max main size.
            float usedMain = innerMain;
            if (!Def(usedMain))
                usedMain = Clamp(isRow ? FitContent(n, ContentWidth(n, true), availMain) : LineMain(items, 0, items.Count, gapMain), minMain, maxMain);

            // 9.3: break the items into lines at the main size, then 9.7: resolve the flexible lengths of each line.
            var lines = new List<(int A, int B)>();
            for (int i = 0, start = 0; i <= items.Count; i++)
            {
                if (i == items.Count || (multiLine && i > start && LineMain(items, start, i + 1, gapMain) > usedMain + Epsilon))
                {
                    if (i > start) lines.Add((start, i));
                    start = i;
                }
            }
            foreach (var (a, b) in lines) ResolveFlexible(items, a, b, usedMain, gapMain);

            // 9.4: hypothetical cross sizes, line cross sizes, the container's cross size.
            foreach (var it in items)
            {
                float ratio = Ratio(it.Node.NodeStyle);
                if (Def(it.CrossDef)) it.Cross = it.CrossDef;
                else if (Def(ratio)) it.Cross = Clamp(isRow ? it.Target / ratio : it.Target * ratio, it.MinCross, it.MaxCross);
                else
                {
                    float ac = availCross - it.MarginCross;
                    var sz = Compute(it.Node, isRow ? it.Target : float.NaN, isRow ? float.NaN : it.Target,
                        isRow ? float.NaN : ac, isRow ? ac : float.NaN, innerW, pctH, dir, false);
                    it.Cross = C(sz.W, sz.H);
                }
            }
            var lineCross = new float[lines.Count];
            float sumCross = gapCross * Math.Max(0, lines.Count - 1);
            for (int l = 0; l < lines.Count; l++)
            {
                for (int i = lines[l].A; i < lines[l].B; i++) lineCross[l] = MathF.Max(lineCross[l], items[i].Cross + items[i].MarginCross);
                sumCross += lineCross[l];
            }
            float usedCross = innerCross;
            if (!Def(usedCross)) usedCross = Clamp(FitContent(n, sumCross, availCross), minCross, maxCross);
            if (!multiLine && lines.Count == 1) { sumCross += usedCross - lineCross[0]; lineCross[0] = usedCross; }

            float width = Def(kw) ? kw : M(usedMain, usedCross) + pbW;
            float height = Def(kh) ? kh : C(usedMain, usedCross) + pbH;
            if (!perform) return (width, height);

            // 9.6 align-content: distribute the cross free space among the lines.
            float freeCross = usedCross - sumCross, crossPos = pb[cs], lineGap = gapCross;
            int lc = lines.Count;
            if (multiLine && lc > 0)
            {
                switch (s._alignContent)
                {
                    case Align.FlexEnd: crossPos += freeCross; break;
                    case Align.Center: crossPos += freeCross / 2; break;
                    case Align.Stretch when freeCross > 0: for (int l = 0; l < lc; l++) lineCross[l] += freeCross / lc; break;
                    case Align.SpaceBetween when freeCross > 0 && lc > 1: lineGap += freeCross / (lc - 1); break;
                    case Align.SpaceAround when freeCross > 0: crossPos += freeCross / lc / 2; lineGap += freeCross / lc; break;
                    case Align.SpaceAround when s._flexWrap == Wrap.WrapReverse: crossPos += freeCross; break; // safe: to the start
                }
            }

            float outerMain = M(width, height), outerCross = C(width, height);
            for (int l = 0; l < lc; l++)
            {
                var (a, b) = lines[l];
                // 9.5: main-axis alignment; auto margins take positive free space, else justify-content places the items.
                float free = usedMain - LineMain(items, a, b, gapMain, useTarget: true), pos = pb[ms], gap = gapMain;
                int autos = 0;
                for (int i = a; i < b; i++) autos += (items[i].AutoM[ms] ? 1 : 0) + (items[i].AutoM[me] ? 1 : 0);
                float autoSize = autos > 0 && free > 0 ? free / autos : 0;
                if (autoSize == 0)
                {
                    switch (s._justifyContent)
                    {
                        case Justify.FlexEnd: pos += free; break;
                        case Justify.Center: pos += free / 2; break;
                        case Justify.SpaceBetween when free > 0 && b - a > 1: gap += free / (b - a - 1); break;
                        case Justify.SpaceAround when free > 0: pos += free / (b - a) / 2; gap += free / (b - a); break;
                        case Justify.SpaceAround when reverse: pos += free; break; // safe: to the start, the main end
                    }
                }
                for (int i = a; i < b; i++)
                {
                    var it = items[i];
                    if (it.AutoM[ms]) it.M[ms] = autoSize;
                    if (it.AutoM[me]) it.M[me] = autoSize;
                    pos += it.M[ms];
                    it.MainPos = pos;
                    pos += it.Target + it.M[me] + gap;

                    // 9.4.11 stretch, 8.1 cross-axis auto margins, 8.3 align-self.
                    bool autoCross = it.AutoM[cs] || it.AutoM[ce];
                    if (it.Stretch)
                        it.Cross = Clamp(lineCross[l] - it.MarginCross, it.MinCross, it.MaxCross);
                    float freeC = lineCross[l] - it.Cross - it.MarginCross, offset = 0;
                    if (autoCross)
                    {
                        float f = MathF.Max(0, freeC);
                        if (it.AutoM[cs] && it.AutoM[ce]) { it.M[cs] = f / 2; it.M[ce] = f / 2; }
                        else if (it.AutoM[cs]) it.M[cs] = f;
                        else it.M[ce] = f;
                    }
                    else offset = it.Align == Align.FlexEnd ? freeC : it.Align == Align.Center ? freeC / 2 : 0;
                    it.CrossPos = crossPos + offset + it.M[cs];

                    var child = it.Node;
                    // 9.8: a height is definite when set, stretched, or flexed in a definite one.
                    bool definite = isRow ? Def(it.CrossStyle) || it.Stretch : Def(pctH) || Def(it.MainStyle);
                    Compute(child, M(it.Target, it.Cross), C(it.Target, it.Cross), float.NaN, float.NaN, innerW, pctH, dir, true, definiteH: definite);
                    float mainPhys = mainRev ? outerMain - it.MainPos - it.Target : it.MainPos;
                    float crossPhys = crossRev ? outerCross - it.CrossPos - it.Cross : it.CrossPos;
                    child._left = M(mainPhys, crossPhys) + Relative(child.NodeStyle, dir == Direction.Rtl ? 2 : 0, innerW);
                    child._top = C(mainPhys, crossPhys) + Relative(child.NodeStyle, 1, pctH);
                    it.M.CopyTo(child._margin, 0);
                }
                crossPos += lineCross[l] + lineGap;
            }

            // Absolutely positioned children, in the padding box. Without insets they sit at their static position, as
            // if each were the sole flex item (4.1). Between a top and a bottom inset, a box whose own align-self is
            // flex-start, center or flex-end keeps its height and is aligned there (CSS Box Alignment, block axis).
            float cbW = width - bor[0] - bor[2], cbH = height - bor[1] - bor[3];
            foreach (var child in absolute)
            {
                var c = child.NodeStyle;
                var m = child._margin;
                Margins(c, cbW, m, null);
                float l = c._position[0].Resolve(cbW), t = c._position[1].Resolve(cbH), r = c._position[2].Resolve(cbW), bt = c._position[3].Resolve(cbH);
                float w = c._dimensions[0].Resolve(cbW), h = c._dimensions[1].Resolve(cbH);
                if (!Def(w) && Def(l) && Def(r)) w = cbW - l - r - m[0] - m[2];
                float room = cbH - Or0(t) - Or0(bt) - m[1] - m[3];
                float part = c._alignSelf switch { Align.FlexStart or Align.Baseline => 0, Align.Center => 0.5f, Align.FlexEnd => 1, _ => float.NaN };
                if (!Def(h) && Def(t) && Def(bt) && !Def(part)) h = room;
                var (cw, ch) = Compute(child, w, h, MathF.Max(0, cbW - Or0(l) - Or0(r) - m[0] - m[2]), float.NaN, cbW, cbH, dir, true, definiteH: Def(h));
                if (Def(t) && Def(bt) && Def(part)) t += (room - ch) * part;
                float freeM = outerMain - pbMain - M(cw, ch) - m[ms] - m[me];
                float freeC = outerCross - pbCross - C(cw, ch) - m[cs] - m[ce];
                float jm = s._justifyContent switch { Justify.FlexEnd => freeM, Justify.Center or Justify.SpaceAround => freeM / 2, _ => 0 };
                var align = c._alignSelf == Align.Auto ? s._alignItems : c._alignSelf;
                float jc = align switch { Align.FlexEnd => freeC, Align.Center => freeC / 2, _ => 0 };
                float mainLog = pb[ms] + jm + m[ms], crossLog = pb[cs] + jc + m[cs];
                float mainPhys = mainRev ? outerMain - mainLog - M(cw, ch) : mainLog;
                float crossPhys = crossRev ? outerCross - crossLog - C(cw, ch) : crossLog;
                // Over-constrained left and right: the left inset wins, or in RTL the right one.
                child._left = Def(l) && !(Def(r) && dir == Direction.Rtl) ? bor[0] + l + m[0] : Def(r) ? width - bor[2] - r - m[2] - cw : M(mainPhys, crossPhys);
                child._top = Def(t) ? bor[1] + t + m[1] : Def(bt) ? height - bor[3] - bt - m[3] - ch : C(mainPhys, crossPhys);
            }
            return (width, height);
        }

        /// <summary>9.7: resolve the flexible lengths of the items in [a, b) into <see cref="Item.Target"/>.</summary>
        private static void ResolveFlexible(List<Item> items, int a, int b, float space, float gap)
        {
            bool grow = LineMain(items, a, b, gap) < space;
            for (int i = a; i < b; i++)
            {
                var it = items[i];
                it.Target = it.Hypo;
                it.Frozen = (grow ? it.Grow : it.Shrink) <= 0 || (grow ? it.Basis > it.Hypo : it.Basis < it.Hypo);
            }
            float initialFree = Free();
            while (true)
            {
                float sumFactors = 0, sumScaled = 0;
                bool any = false;
                for (int i = a; i < b; i++)
                {
                    if (items[i].Frozen) continue;
                    any = true;
                    sumFactors += grow ? items[i].Grow : items[i].Shrink;
                    sumScaled += items[i].Shrink * items[i].InnerBasis;
                }
                if (!any) break;
                float free = Free();
                if (sumFactors < 1 && MathF.Abs(initialFree * sumFactors) < MathF.Abs(free)) free = initialFree * sumFactors;
                float total = 0;
                for (int i = a; i < b; i++)
                {
                    var it = items[i];
                    if (it.Frozen) continue;
                    float target = it.Basis;
                    if (grow) target += free * it.Grow / sumFactors;
                    else if (sumScaled > 0) target += free * it.Shrink * it.InnerBasis / sumScaled;
                    it.Target = Clamp(target, it.MinMain, it.MaxMain);
                    it.Violation = it.Target - target;
                    total += it.Violation;
                }
                for (int i = a; i < b; i++)
                {
                    var it = items[i];
                    if (!it.Frozen && (MathF.Abs(total) < Epsilon || (total > 0 ? it.Violation > 0 : it.Violation < 0))) it.Frozen = true;
                }
            }

            float Free()
            {
                float used = gap * (b - a - 1);
                for (int i = a; i < b; i++) used += (items[i].Frozen ? items[i].Target : items[i].Basis) + items[i].MarginMain;
                return space - used;
            }
        }

        /// <summary>An auto width within the space available: min(max-content, max(min-content, available)).</summary>
        private static float FitContent(Node n, float maxContent, float available)
            => Def(available) && maxContent > available ? MathF.Min(maxContent, MathF.Max(ContentWidth(n, false), available)) : maxContent;

        /// <summary>
        /// The max- or min-content width of a node's content box: a measured leaf's width when measured without a
        /// bound, or at most 0 wide; a container's from its flow children's contributions, side by side in a row (for
        /// min-content only if it does not wrap), else the widest. A contribution is the child's width if set, else
        /// its own content width; in a row capped by a definite flex basis if it cannot grow and raised to it if it
        /// cannot shrink (9.9.3); then kept within its min (there including the automatic minimum) and max sizes.
        /// Percentages count as auto here.
        /// </summary>
        private static float ContentWidth(Node n, bool max)
        {
            ref float cached = ref max ? ref n._maxContent : ref n._minContent;
            if (Def(cached)) return cached;
            var s = n.NodeStyle;
            if (n._measure != null)
                return cached = MathF.Max(0, Or0(n._measure(n, max ? float.NaN : 0, max ? MeasureMode.Undefined : MeasureMode.AtMost, float.NaN, MeasureMode.Undefined).Width));
            bool row = s._flexDirection is FlexDirection.Row or FlexDirection.RowReverse, sideBySide = row && (max || s._flexWrap == Wrap.NoWrap);
            if (max && !row && s._flexWrap != Wrap.NoWrap) // a wrapping column is as wide as its columns, once laid out
                return cached = Compute(n, float.NaN, s._dimensions[1].Resolve(float.NaN), float.NaN, float.NaN, float.NaN, float.NaN, Direction.Ltr, false, intrinsic: true).W
                    - ChildPaddingBorder(s, float.NaN, 0);
            float total = 0;
            int count = 0;
            foreach (var child in n._children)
            {
                var c = child.NodeStyle;
                if (c._display == Display.None || c._positionType == PositionType.Absolute) continue;
                float pb = ChildPaddingBorder(c, float.NaN, 0), pref = c._dimensions[0].Resolve(float.NaN);
                float w = Def(pref) ? pref : ContentWidth(child, max) + pb, basis = c._flexBasis.Resolve(float.NaN);
                var (min, mx) = Bounds(c, 0, float.NaN, pb);
                if (row && Def(basis = Def(basis) ? MathF.Max(basis, pb) : pref))
                {
                    if (!(c._flexGrow > 0)) w = MathF.Min(w, basis);
                    if (!(c._flexShrink > 0)) w = MathF.Max(w, basis);
                }
                if (row && AutoMin(c, 0)) min = MathF.Max(min, MinDef(MinDef(ContentWidth(child, false) + pb, pref), mx));
                w = Clamp(w, min, mx) + Or0(c._margin[0].Resolve(float.NaN)) + Or0(c._margin[2].Resolve(float.NaN));
                total = sideBySide ? total + w : MathF.Max(total, w);
                count++;
            }
            if (sideBySide) total += MathF.Max(0, Or0(s._columnGap.Resolve(float.NaN))) * Math.Max(0, count - 1);
            return cached = total;
        }

        /// <summary>Whether a flex item's min main size is automatic (4.5): no min size set, and it does not scroll.</summary>
        private static bool AutoMin(Style c, int dim) => c._overflow == Overflow.Visible && c._minDimensions[dim].Unit is Unit.Undefined or Unit.Auto;

        /// <summary>Outer main size of the items in [a, b) with the gaps between them: hypothetical or resolved.</summary>
        private static float LineMain(List<Item> items, int a, int b, float gap, bool useTarget = false)
        {
            float sum = gap * Math.Max(0, b - a - 1);
            for (int i = a; i < b; i++) sum += (useTarget ? items[i].Target : items[i].Hypo) + items[i].MarginMain;
            return sum;
        }

        /// <summary>Margins resolved against the containing block's width; auto margins count 0 and are flagged.</summary>
        private static void Margins(Style s, float refW, float[] m, bool[]? auto)
        {
            for (int e = 0; e < 4; e++)
            {
                m[e] = Or0(s._margin[e].Resolve(refW));
                if (auto != null) auto[e] = s._margin[e].Unit == Unit.Auto;
            }
        }

        private static float ChildPaddingBorder(Style s, float refW, int axis)
        {
            float sum = 0;
            for (int e = axis; e < 4; e += 2)
                sum += MathF.Max(0, Or0(s._padding[e].Resolve(refW))) + MathF.Max(0, Or0(s._border[e].Resolve(refW)));
            return sum;
        }

        /// <summary>Border-box min and max of one dimension; the min is never below padding plus border, the max NaN when none.</summary>
        private static (float Min, float Max) Bounds(Style s, int dim, float reference, float paddingBorder)
            => (MathF.Max(paddingBorder, Or0(s._minDimensions[dim].Resolve(reference))), s._maxDimensions[dim].Resolve(reference));

        /// <summary>
        /// Offset of a relatively positioned node along one axis: the inset of the <paramref name="winner"/> edge (the
        /// top, and the left or in RTL the right) when set, else the opposite one; right and bottom insets count back.
        /// </summary>
        private static float Relative(Style s, int winner, float reference)
        {
            if (s._positionType != PositionType.Relative) return 0;
            int other = (winner + 2) % 4;
            float v = s._position[winner].Resolve(reference), sign = winner < 2 ? 1 : -1;
            if (Def(v)) return sign * v;
            v = s._position[other].Resolve(reference);
            return Def(v) ? -sign * v : 0;
        }

        private static float Ratio(Style s) => s._aspectRatio > 0 && float.IsFinite(s._aspectRatio) ? s._aspectRatio : float.NaN;

        private static void Zero(Node n)
        {
            n._left = n._top = n._width = n._height = 0;
            Array.Clear(n._margin);
            Array.Clear(n._border);
            Array.Clear(n._padding);
            foreach (var c in n._children) Zero(c);
        }

        private static void ClearCaches(Node n)
        {
            n._cache?.Clear();
            n._minContent = n._maxContent = float.NaN;
            foreach (var c in n._children) ClearCaches(c);
        }

        private static bool Def(float v) => !float.IsNaN(v);

        private static float Or0(float v) => float.IsNaN(v) ? 0 : v;

        private static float MinDef(float a, float b) => !Def(a) ? b : !Def(b) ? a : MathF.Min(a, b);

        /// <summary>Clamps into [min, max], the min winning; a NaN bound is no bound.</summary>
        private static float Clamp(float v, float min, float max)
        {
            if (Def(max) && v > max) v = max;
            if (Def(min) && v < min) v = min;
            return v;
        }
    }
}
