var employeeMap, checkInLayer, storeLayer;
var checkInTypes = { 1: '任务踩点', 2: '单独踩点', 3: '休息', 4: '拍照' };

function initEmployeeMap() {
    if (!employeeMap) {
        employeeMap = L.map('map').setView([39.13, 117.2], 12);
        L.tileLayer('https://{s}.tile.openstreetmap.org/{z}/{x}/{y}.png', { attribution: '&copy; OpenStreetMap' }).addTo(employeeMap);
        checkInLayer = L.featureGroup().addTo(employeeMap);
        storeLayer = L.featureGroup().addTo(employeeMap);
    }
}

function dateText(date, days) {
    var d = new Date(date.getFullYear(), date.getMonth(), date.getDate() + days);
    return d.getFullYear() + '-' + ('0' + (d.getMonth() + 1)).slice(-2) + '-' + ('0' + d.getDate()).slice(-2);
}

// The chosen days, from the first through the last; the services take the day after the last as the end.
function searchRange() {
    if (!$('#txtDateFrom').val()) $('#txtDateFrom').val(dateText(new Date(), -5));
    if (!$('#txtDateTo').val()) $('#txtDateTo').val(dateText(new Date(), 1));
    var to = $('#txtDateTo').val().split('-');
    return { employeeId: $('select[id$=ddl_Employee]').val(), from: $('#txtDateFrom').val(), to: dateText(new Date(to[0], to[1] - 1, to[2]), 1) };
}

function textElement(text) {
    return $('<span>').text(text)[0];
}

function addCheckIn(coordinate, text) {
    L.marker([coordinate.Latitude, coordinate.Longitude]).bindPopup(textElement(text)).addTo(checkInLayer);
    $('#checkIns').append($('<li>').text(text));
}

function fitMarkers() {
    var all = L.featureGroup(checkInLayer.getLayers().concat(storeLayer.getLayers()));
    if (all.getLayers().length > 0) employeeMap.fitBounds(all.getBounds(), { maxZoom: 16, padding: [30, 30] });
}

function showFailure(error) {
    $('#checkIns').empty().append($('<li>').text(error.get_message()));
}

// View-Employee.aspx
function searchEmployee() {
    var range = searchRange();
    initEmployeeMap();
    EasyTrackerSolution.MapWebService.GetUserLocations(range.employeeId, range.from, range.to, function (json) {
        checkInLayer.clearLayers();
        $('#checkIns').empty();
        $.each(JSON.parse(json), function (i, group) {
            $.each(group.Coordinates, function (j, item) {
                addCheckIn(item.Coordinate, group.Date + ' ' + item.TimeDescription + ' ' + checkInTypes[group.CheckInType]);
            });
            $.each(group.PhotoTakenTasks, function (j, task) {
                $('#checkIns').append($('<li>').text(group.Date + ' ' + task.StoreName + (task.PhotoTaken ? ' 已拍照' : ' 未拍照')));
            });
        });
        fitMarkers();
    }, showFailure);
}

// View_Employee_Leaflet.aspx: a new range also refreshes the task list (the grid then clicks #btnSearch again).
function searchEmployeeAll() {
    var range = searchRange();
    var hfFrom = $('input[id$=hf_txtDateFrom]'), hfTo = $('input[id$=hf_txtDateTo]');
    var changed = hfFrom.val() != '' && (hfFrom.val() != $('#txtDateFrom').val() || hfTo.val() != $('#txtDateTo').val());
    hfFrom.val($('#txtDateFrom').val());
    hfTo.val($('#txtDateTo').val());
    if (changed) __doPostBack($('select[id$=ddl_Employee]').attr('name'), '');
    initEmployeeMap();
    EasyTrackerSolution.MapWebService.GetUserLocationsAll(range.employeeId, range.from, range.to, function (response) {
        checkInLayer.clearLayers();
        $('#checkIns').empty();
        if (!response.Status) {
            $('#checkIns').append($('<li>').text(response.LocationResponse));
            return;
        }
        $.each(JSON.parse(response.LocationResponse), function (i, day) {
            $('#checkIns').append($('<li>').text(day.Date + ' 任务踩点 ' + day.CheckInTask + ' 休息 ' + day.CheckInBreak + ' 照片 ' + day.CheckInPhoto));
            $.each(day.Coordinates, function (j, item) {
                var stores = $.map(item.Stores, function (store) { return store.StoreName; }).join(' ');
                addCheckIn(item.Coordinate, day.Date + ' ' + item.TimeDescription + ' ' + checkInTypes[item.TheCheckInType] + ' ' + stores);
            });
        });
        fitMarkers();
    }, showFailure);
    bindStoresPopup();
}

function bindStoresPopup() {
    var range = searchRange();
    initEmployeeMap();
    EasyTrackerSolution.MapWebService.GetCheckInStats(range.employeeId, range.from, range.to, function (json) {
        storeLayer.clearLayers();
        $.each(JSON.parse(json), function (i, store) {
            var popup = $('<div>').append($('<b>').text(store.StoreName), $('<div>').text('照片 ' + store.PhotoCount + ' 踩点 ' + store.StoreCheckInCount));
            $.each(store.PhotoUrls, function (j, url) {
                popup.append($('<a target="_blank">').attr('href', url).append($('<img width="80">').attr('src', url)));
            });
            L.marker([store.Latitude, store.Longitude], { title: store.StoreName }).bindPopup(popup[0]).addTo(storeLayer);
        });
        fitMarkers();
    }, showFailure);
}
