// A map under the latitude/longitude inputs: clicking the map or dragging the marker writes them.
function initMap(latSelector, lngSelector) {
    var lat = $(latSelector), lng = $(lngSelector);
    var point = [parseFloat(lat.val()) || 39.13, parseFloat(lng.val()) || 117.2];
    var div = $('<div style="height:300px;width:400px"></div>').insertAfter(lng)[0];
    var map = L.map(div).setView(point, 13);
    L.tileLayer('https://{s}.tile.openstreetmap.org/{z}/{x}/{y}.png', { attribution: '&copy; OpenStreetMap' }).addTo(map);
    var marker = L.marker(point, { draggable: true }).addTo(map);
    function write(latLng) {
        marker.setLatLng(latLng);
        lat.val(latLng.lat.toFixed(6));
        lng.val(latLng.lng.toFixed(6));
    }
    map.on('click', function (e) { write(e.latlng); });
    marker.on('dragend', function () { write(marker.getLatLng()); });
}
