// LocationService: reads the device position and answers the request by its id; null when it can't be read.
export function getLocation(requestId, dotNetRef) {
    const answer = location => dotNetRef.invokeMethodAsync('ReceiveLocationResponse', requestId, location);
    if (!navigator.geolocation) {
        answer(null);
        return;
    }
    navigator.geolocation.getCurrentPosition(
        position => answer({
            latitude: position.coords.latitude,
            longitude: position.coords.longitude,
            altitude: position.coords.altitude,
            accuracy: position.coords.accuracy
        }),
        () => answer(null),
        { enableHighAccuracy: true });
}
