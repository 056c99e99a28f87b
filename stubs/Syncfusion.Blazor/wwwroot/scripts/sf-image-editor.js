// Stands in for the image editor renderer of Syncfusion's Blazor script (window.sfBlazor.ImageEditor). Each
// editor is the element whose id the component passes (its dataId); the first call on it lays a canvas in it.
// The picture and the annotations are kept on two canvases of the picture's size; the shown canvas draws both
// fitted into the element, times the zoom. Served as _content/Syncfusion.Blazor/scripts/sf-image-editor.js.
(function () {
    const editors = {};
    const arrowLength = 12;

    function editor(id) {
        if (editors[id]) return editors[id];
        const host = document.getElementById(id);
        const view = document.createElement('canvas');
        view.style.width = '100%';
        view.style.height = '100%';
        view.style.touchAction = 'none';
        host.appendChild(view);
        const state = {
            host, view, image: layer(1, 1), marks: layer(1, 1), original: null, zoom: 1, pen: false,
            selecting: false, selection: null, color: '#ff0000', width: 3, undo: [], redo: []
        };
        view.addEventListener('pointerdown', e => pointerDown(state, e));
        view.addEventListener('pointermove', e => pointerMove(state, e));
        view.addEventListener('pointerup', () => pointerUp(state));
        view.addEventListener('pointerleave', () => pointerUp(state));
        state.observer = new ResizeObserver(() => render(state));
        state.observer.observe(host);
        editors[id] = state;
        return state;
    }

    function layer(width, height) {
        const canvas = document.createElement('canvas');
        canvas.width = Math.max(1, Math.round(width));
        canvas.height = Math.max(1, Math.round(height));
        return canvas;
    }

    function copy(canvas) {
        const result = layer(canvas.width, canvas.height);
        result.getContext('2d').drawImage(canvas, 0, 0);
        return result;
    }

    function remember(state) {
        state.undo.push({ image: copy(state.image), marks: copy(state.marks) });
        state.redo = [];
    }

    // Where the picture sits in the shown canvas: fitted into the element, times the zoom, centred.
    function placement(state) {
        const scale = Math.min(state.view.width / state.image.width, state.view.height / state.image.height) * state.zoom;
        return {
            scale,
            x: (state.view.width - state.image.width * scale) / 2,
            y: (state.view.height - state.image.height * scale) / 2
        };
    }

    function render(state) {
        const view = state.view;
        view.width = Math.max(1, state.host.clientWidth);
        view.height = Math.max(1, state.host.clientHeight);
        const context = view.getContext('2d');
        context.clearRect(0, 0, view.width, view.height);
        const at = placement(state);
        context.drawImage(state.image, at.x, at.y, state.image.width * at.scale, state.image.height * at.scale);
        context.drawImage(state.marks, at.x, at.y, state.marks.width * at.scale, state.marks.height * at.scale);
        if (state.selection) {
            const s = state.selection;
            context.strokeStyle = '#2196f3';
            context.setLineDash([6, 4]);
            context.strokeRect(at.x + s.x * at.scale, at.y + s.y * at.scale, s.width * at.scale, s.height * at.scale);
            context.setLineDash([]);
        }
    }

    function pictureAt(state, e) {
        const bounds = state.view.getBoundingClientRect();
        const at = placement(state);
        return {
            x: ((e.clientX - bounds.left) * state.view.width / bounds.width - at.x) / at.scale,
            y: ((e.clientY - bounds.top) * state.view.height / bounds.height - at.y) / at.scale
        };
    }

    function pointerDown(state, e) {
        const point = pictureAt(state, e);
        if (state.pen) {
            remember(state);
            state.last = point;
        } else if (state.selecting) {
            state.anchor = point;
            state.selection = { x: point.x, y: point.y, width: 0, height: 0 };
        }
    }

    function pointerMove(state, e) {
        const point = pictureAt(state, e);
        if (state.pen && state.last) {
            const context = state.marks.getContext('2d');
            context.strokeStyle = state.color;
            context.lineWidth = state.width;
            context.lineCap = 'round';
            context.beginPath();
            context.moveTo(state.last.x, state.last.y);
            context.lineTo(point.x, point.y);
            context.stroke();
            state.last = point;
            render(state);
        } else if (state.selecting && state.anchor) {
            state.selection = {
                x: Math.min(state.anchor.x, point.x), y: Math.min(state.anchor.y, point.y),
                width: Math.abs(point.x - state.anchor.x), height: Math.abs(point.y - state.anchor.y)
            };
            render(state);
        }
    }

    function pointerUp(state) {
        state.last = null;
        state.anchor = null;
    }

    // Redraws the picture and the annotations through a transform into canvases of a new size.
    function transform(state, width, height, draw) {
        remember(state);
        for (const name of ['image', 'marks']) {
            const target = layer(width, height);
            const context = target.getContext('2d');
            draw(context, state[name]);
            state[name] = target;
        }
        render(state);
    }

    function stroke(state, width, color, draw) {
        remember(state);
        const context = state.marks.getContext('2d');
        context.strokeStyle = color || state.color;
        context.lineWidth = width || state.width;
        context.beginPath();
        draw(context);
        context.stroke();
        render(state);
        return true;
    }

    function compose(state, includeAnnotations) {
        const result = copy(state.image);
        if (includeAnnotations !== false) result.getContext('2d').drawImage(state.marks, 0, 0);
        return result;
    }

    window.sfBlazor = window.sfBlazor || {};
    window.sfBlazor.ImageEditor = {
        open(id, data, resetChanges, fillColor, width, height) {
            const state = editor(id);
            return new Promise((resolve, reject) => {
                const picture = new Image();
                picture.onload = () => {
                    const image = layer(width || picture.naturalWidth, height || picture.naturalHeight);
                    const context = image.getContext('2d');
                    if (fillColor) {
                        context.fillStyle = fillColor;
                        context.fillRect(0, 0, image.width, image.height);
                    }
                    context.drawImage(picture, 0, 0, image.width, image.height);
                    if (resetChanges !== false) {
                        state.undo = [];
                        state.redo = [];
                    } else {
                        remember(state);
                    }
                    state.image = image;
                    state.marks = layer(image.width, image.height);
                    state.original = copy(image);
                    state.zoom = 1;
                    state.selection = null;
                    render(state);
                    resolve();
                };
                picture.onerror = () => reject(new Error('The picture could not be opened.'));
                picture.src = data;
            });
        },
        getImageDataUrl(id, includeAnnotations) {
            return compose(editor(id), includeAnnotations).toDataURL('image/png');
        },
        getImageDimension(id) {
            const state = editor(id);
            const at = placement(state);
            return { x: at.x, y: at.y, width: state.image.width * at.scale, height: state.image.height * at.scale };
        },
        freehandDraw(id, enable) {
            const state = editor(id);
            state.pen = enable;
            state.selecting = false;
        },
        updatePenStrokeColor(id, selector, color) {
            editor(id).color = color || '#ff0000';
        },
        drawLine(id, x1, y1, x2, y2, width, color) {
            return stroke(editor(id), width, color, c => { c.moveTo(x1, y1); c.lineTo(x2, y2); });
        },
        drawArrow(id, x1, y1, x2, y2, width, color) {
            const angle = Math.atan2(y2 - y1, x2 - x1);
            return stroke(editor(id), width, color, c => {
                c.moveTo(x1, y1);
                c.lineTo(x2, y2);
                for (const side of [-1, 1]) {
                    c.moveTo(x2, y2);
                    c.lineTo(x2 - arrowLength * Math.cos(angle + side * Math.PI / 6), y2 - arrowLength * Math.sin(angle + side * Math.PI / 6));
                }
            });
        },
        drawPath(id, points, width, color) {
            return stroke(editor(id), width, color, c => points.forEach((p, i) => i === 0 ? c.moveTo(p.x, p.y) : c.lineTo(p.x, p.y)));
        },
        drawRectangle(id, x, y, width, height, strokeWidth, color) {
            return stroke(editor(id), strokeWidth, color, c => c.rect(x, y, width, height));
        },
        drawEllipse(id, x, y, radiusX, radiusY, strokeWidth, color) {
            return stroke(editor(id), strokeWidth, color, c => c.ellipse(x + radiusX, y + radiusY, radiusX, radiusY, 0, 0, 2 * Math.PI));
        },
        drawText(id, x, y, text, fontFamily, fontSize, bold, italic, color) {
            const state = editor(id);
            remember(state);
            const context = state.marks.getContext('2d');
            context.fillStyle = color || state.color;
            context.textBaseline = 'top';
            context.font = `${italic ? 'italic ' : ''}${bold ? 'bold ' : ''}${fontSize || 20}px ${fontFamily || 'Arial'}`;
            context.fillText(text, x, y);
            render(state);
            return true;
        },
        rotate(id, degree) {
            const state = editor(id);
            const quarter = ((Math.round(degree / 90) % 4) + 4) % 4;
            const width = quarter % 2 ? state.image.height : state.image.width;
            const height = quarter % 2 ? state.image.width : state.image.height;
            transform(state, width, height, (c, source) => {
                c.translate(width / 2, height / 2);
                c.rotate(quarter * Math.PI / 2);
                c.drawImage(source, -source.width / 2, -source.height / 2);
            });
            return true;
        },
        flip(id, direction) {
            const state = editor(id);
            const horizontal = direction === 0 || direction === 'Horizontal';
            transform(state, state.image.width, state.image.height, (c, source) => {
                c.translate(horizontal ? source.width : 0, horizontal ? 0 : source.height);
                c.scale(horizontal ? -1 : 1, horizontal ? 1 : -1);
                c.drawImage(source, 0, 0);
            });
        },
        // The factor is a step: a positive one zooms in, a negative one out.
        zoom(id, zoomFactor) {
            const state = editor(id);
            state.zoom = Math.max(0.1, state.zoom + zoomFactor);
            render(state);
        },
        select(id, type, isStart, x, y, width, height) {
            const state = editor(id);
            state.pen = false;
            state.selecting = true;
            state.selection = width > 0 && height > 0
                ? { x, y, width, height }
                : { x: 0, y: 0, width: state.image.width, height: state.image.height };
            render(state);
        },
        clearSelection(id) {
            const state = editor(id);
            state.selecting = false;
            state.selection = null;
            render(state);
        },
        crop(id) {
            const state = editor(id);
            const s = state.selection;
            if (!s || s.width < 1 || s.height < 1) return false;
            transform(state, s.width, s.height, (c, source) => c.drawImage(source, -s.x, -s.y));
            state.selecting = false;
            state.selection = null;
            render(state);
            return true;
        },
        apply(id) {
            const state = editor(id);
            if (state.selection) window.sfBlazor.ImageEditor.crop(id);
            state.pen = false;
        },
        discard(id) {
            window.sfBlazor.ImageEditor.clearSelection(id);
            editor(id).pen = false;
        },
        undo(id) {
            const state = editor(id);
            const last = state.undo.pop();
            if (!last) return;
            state.redo.push({ image: state.image, marks: state.marks });
            Object.assign(state, last);
            render(state);
        },
        redo(id) {
            const state = editor(id);
            const next = state.redo.pop();
            if (!next) return;
            state.undo.push({ image: state.image, marks: state.marks });
            Object.assign(state, next);
            render(state);
        },
        canUndo(id) { return editor(id).undo.length > 0; },
        canRedo(id) { return editor(id).redo.length > 0; },
        reset(id) {
            const state = editor(id);
            if (!state.original) return;
            remember(state);
            state.image = copy(state.original);
            state.marks = layer(state.image.width, state.image.height);
            state.zoom = 1;
            state.selection = null;
            render(state);
        },
        clearImage(id) {
            const state = editor(id);
            state.image = layer(1, 1);
            state.marks = layer(1, 1);
            state.original = null;
            state.undo = [];
            state.redo = [];
            render(state);
        },
        refresh(id) { render(editor(id)); },
        save(id, fileType, fileName) {
            const link = document.createElement('a');
            link.download = `${fileName || 'image'}.png`;
            link.href = compose(editor(id), true).toDataURL('image/png');
            link.click();
        },
        toolbarCreated(id) { editor(id); },
        destroy(id) {
            const state = editors[id];
            if (!state) return;
            state.observer.disconnect();
            state.view.remove();
        },
        // Forgets the editor once the component is gone.
        disposeInstance(id) {
            delete editors[id];
        }
    };
})();
