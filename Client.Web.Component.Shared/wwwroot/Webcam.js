// CameraScriptHelper: lists the cameras, runs the chosen one in the video element, and captures a frame as a
// PNG data URL.
let stream = null;

function denied(error) {
    return error?.name === 'NotAllowedError' || error?.name === 'SecurityError';
}

export async function populateCameras(dotNetRef) {
    try {
        // Asking for a camera first gives the devices their labels.
        const probe = await navigator.mediaDevices.getUserMedia({ video: true });
        probe.getTracks().forEach(track => track.stop());
        const devices = await navigator.mediaDevices.enumerateDevices();
        const cameras = devices.filter(device => device.kind === 'videoinput')
            .map((device, index) => ({ id: device.deviceId, label: device.label || `Camera ${index + 1}` }));
        await dotNetRef.invokeMethodAsync('SetCameras', cameras);
    } catch (error) {
        if (denied(error)) await dotNetRef.invokeMethodAsync('CameraPermissionDenied');
        else await dotNetRef.invokeMethodAsync('SetCameras', []);
    }
}

export async function startVideo(videoId, dotNetRef, deviceId) {
    stopVideo();
    try {
        stream = await navigator.mediaDevices.getUserMedia({
            video: deviceId ? { deviceId: { exact: deviceId } } : true
        });
        const video = document.getElementById(videoId);
        video.muted = true;
        video.srcObject = stream;
        await video.play();
        await dotNetRef.invokeMethodAsync('CameraEnabled');
    } catch (error) {
        if (denied(error)) await dotNetRef.invokeMethodAsync('CameraPermissionDenied');
    }
}

export function stopVideo() {
    stream?.getTracks().forEach(track => track.stop());
    stream = null;
}

// Draws the current frame (on the frame element too when it is a canvas) and hands it to .NET.
export async function getFrame(videoId, frameId, dotNetRef) {
    const video = document.getElementById(videoId);
    const canvas = document.createElement('canvas');
    canvas.width = video.videoWidth;
    canvas.height = video.videoHeight;
    canvas.getContext('2d').drawImage(video, 0, 0);
    const frame = document.getElementById(frameId);
    if (frame instanceof HTMLCanvasElement) {
        frame.getContext('2d').drawImage(canvas, 0, 0, frame.width, frame.height);
    }
    const url = canvas.toDataURL('image/png');
    await dotNetRef.invokeMethodAsync('ProcessImage', url);
    return url;
}

export function deletePicture(frameId) {
    const frame = document.getElementById(frameId);
    if (frame instanceof HTMLCanvasElement) {
        frame.getContext('2d').clearRect(0, 0, frame.width, frame.height);
    }
}
