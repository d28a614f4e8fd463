// Labels tab: copies, printer and format per label type. A printer needs a format and a format a
// printer, or the agent refuses the save.
var labelConfig = (function () {
    function request(method, body, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(method, 'labels/labels');
        xhr.onload = function () {
            document.getElementById('labelMessage').textContent = xhr.status >= 200 && xhr.status < 300
                ? done(xhr.responseText)
                : 'Not saved: each label with a printer needs a format, and each format a printer.';
        };
        xhr.send(body === undefined ? null : JSON.stringify(body));
    }

    function load() {
        request('GET', undefined, function (text) {
            JSON.parse(text).LabelInfo.forEach(function (info) {
                var row = document.getElementById('labelTable').querySelector("tr[id='" + info.Type + "']");
                if (row) {
                    row.querySelector('.labelCopies').value = info.Copies;
                    row.querySelector('.labelPrinter').value = info.Printer || '';
                    row.querySelector('.labelFormat').value = info.Format || '';
                }
            });
            return '';
        });
    }

    function save() {
        var rows = Array.prototype.slice.call(document.querySelectorAll('#labelTable tbody tr'));
        request('PUT', {
            LabelInfo: rows.map(function (row) {
                return {
                    Type: parseInt(row.id, 10),
                    Copies: parseInt(row.querySelector('.labelCopies').value, 10) || 1,
                    Printer: row.querySelector('.labelPrinter').value,
                    Format: row.querySelector('.labelFormat').value
                };
            })
        }, function () { return 'Saved.'; });
    }

    window.addEventListener('load', load);
    return { save: save };
})();
