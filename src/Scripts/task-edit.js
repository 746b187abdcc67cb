// Store lists of Manage-Task: the edit row (initTaskEdit) and the insert form keep the chosen
// store ids in their hidden field.
function lookup(tb, method, pick) {
    var found = $('<div>').insertAfter(tb);
    tb.attr('autocomplete', 'off').on('input', function () {
        EasyTrackerSolution.manage[method](tb.val(), 10, function (json) {
            found.empty();
            $.each(JSON.parse(json), function (i, t) {
                $('<a href="#">').text(t.Label).click(function () { found.empty(); pick(t.Value, t.Label); return false; }).appendTo(found).after(' ');
            });
        });
    });
}

function storeEditor(box) {
    var hf = box.find('input[type=hidden]'), ul = box.find('ul'), tb = box.find('input.store');
    function ids() { return hf.val() ? hf.val().split(',') : []; }
    function add(id, name) {
        if ($.inArray(String(id), ids()) < 0) {
            hf.val(ids().concat(id).join(','));
            $('<li>').attr('data-id', id).text((name || '') + ' ').append('<a href="#">×</a>').appendTo(ul);
        }
    }
    ul.on('click', 'a', function () {
        var li = $(this).parent(), id = String(li.data('id'));
        hf.val($.grep(ids(), function (i) { return i != id; }).join(','));
        li.remove();
        return false;
    });
    lookup(tb, 'GetStoreName', function (id, name) { add(id, name); tb.val(''); });
    return add;
}

function initTaskEdit() {
    storeEditor($('[id$=gv_UserTaskByUserId] .task-edit'));
}

var taskUserId = 0;

function insertUserTask() {
    EasyTrackerSolution.manage.InsertUserTask(taskUserId, $('#task_insert input[type=hidden]').val(), '', function () {
        __doPostBack('InsertUserTask', '');
    });
}

$(function () {
    var box = $('#task_insert'), tb = box.find('input[id$=tb_EmployeeName]');
    if (!box.length) return;
    var add = storeEditor(box);
    lookup(tb, 'GetEmployeeName', function (id, name) {
        tb.val(name);
        taskUserId = id;
        box.find('ul').empty();
        box.find('input[type=hidden]').val('');
        EasyTrackerSolution.manage.GetTasksByEmployeeId(id, function (json) {
            $.each(JSON.parse(json), function (i, t) { add(t.Label, t.Value); });
        });
    });
});
