// Documents tab: copies and printer per document type, and the image size and margins.
var documentConfig = (function () {
    function request(method, body, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(method, 'documents/documents');
        xhr.onload = function () {
            document.getElementById('documentMessage').textContent =
                xhr.status >= 200 && xhr.status < 300 ? done(xhr.responseText) : 'The request failed (' + xhr.status + ').';
        };
        xhr.send(body === undefined ? null : JSON.stringify(body));
    }

    function rows() {
        return Array.prototype.slice.call(document.querySelectorAll('#documentTable tbody tr'));
    }

    function load() {
        request('GET', undefined, function (text) {
            var settings = JSON.parse(text);
            settings.DocumentInfo.forEach(function (info) {
                var row = document.getElementById('documentTable').querySelector("tr[id='" + info.Type + "']");
                if (row) {
                    row.querySelector('.docCopies').value = info.Copies;
                    row.querySelector('.docPrinter').value = info.Printer || '';
                }
            });
            document.getElementById('docResize').value = settings.ResizePercentage;
            document.getElementById('docLeft').value = settings.LeftMargin;
            document.getElementById('docTop').value = settings.TopMargin;
            return '';
        });
    }

    function save() {
        request('PUT', {
            DocumentInfo: rows().map(function (row) {
                return {
                    Type: parseInt(row.id, 10),
                    Copies: parseInt(row.querySelector('.docCopies').value, 10) || 1,
                    Printer: row.querySelector('.docPrinter').value
                };
            }),
            ResizePercentage: parseInt(document.getElementById('docResize').value, 10) || 100,
            LeftMargin: parseInt(document.getElementById('docLeft').value, 10) || 0,
            TopMargin: parseInt(document.getElementById('docTop').value, 10) || 0
        }, function () { return 'Saved.'; });
    }

    window.addEventListener('load', load);
    return { save: save };
})();
