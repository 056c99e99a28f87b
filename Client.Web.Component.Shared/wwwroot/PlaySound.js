// Sounds of the sound service (AudioComponent): each key is registered once with its file, then played by key.
const sounds = {};

export function register(key, url) {
    sounds[key] = new Audio(url);
}

export function playAudio(key) {
    const audio = sounds[key];
    if (!audio) return;
    audio.currentTime = 0;
    audio.play().catch(() => { });
}
