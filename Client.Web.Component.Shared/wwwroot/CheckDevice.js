// CheckDeviceService: true on a phone or tablet (a touch device with a coarse pointer or a mobile user agent).
export function isDevice() {
    return /Android|iPhone|iPad|iPod|Mobile/i.test(navigator.userAgent)
        || (navigator.maxTouchPoints > 0 && matchMedia('(pointer: coarse)').matches);
}
