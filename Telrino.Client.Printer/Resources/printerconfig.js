// Printers tab: reads and saves the thermal, laser and form printers, prints test pages and shows
// the printer log.
var printerConfig = (function () {
    // The format list's values are what a save sends (0 Eltron, 1 Zebra, 2 Datamax); a test print
    // takes the format's own number.
    var testFormats = [2, 3, 11];

    function request(method, resource, body, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(method, 'printer/' + resource);
        xhr.onload = function () {
            if (xhr.status >= 200 && xhr.status < 300) {
                done(xhr.responseText);
            } else {
                message('The request failed (' + xhr.status + ').');
            }
        };
        xhr.onerror = function () { message('The agent did not answer.'); };
        xhr.send(body === undefined ? null : JSON.stringify(body));
    }

    function message(text) {
        document.getElementById('printerMessage').textContent = text;
    }

    function load() {
        request('GET', 'printers', undefined, function (text) {
            var settings = JSON.parse(text);
            var lists = document.querySelectorAll('#Printer .printerList');
            for (var i = 0; i < lists.length; i++) {
                lists[i].innerHTML = '<option></option>';
                (settings.printers || []).forEach(function (name) {
                    var option = document.createElement('option');
                    option.textContent = name;
                    lists[i].appendChild(option);
                });
            }
            document.getElementById('thermalPrinter').value = settings.thermalPrinter || '';
            document.getElementById('laserPrinter').value = settings.laserPrinter || '';
            document.getElementById('formPrinter').value = settings.formPrinter || '';
            document.getElementById('thermalFormat').value = String(settings.thermalFormat);
            document.getElementById('userConfig').checked = settings.userConfig;
        });
    }

    function save() {
        request('PUT', 'printers', {
            thermalPrinter: document.getElementById('thermalPrinter').value,
            thermalFormat: parseInt(document.getElementById('thermalFormat').value, 10),
            laserPrinter: document.getElementById('laserPrinter').value,
            formPrinter: document.getElementById('formPrinter').value,
            userConfig: document.getElementById('userConfig').checked
        }, function () { message('Saved.'); });
    }

    function test(type) {
        var names = { 1: 'thermalPrinter', 2: 'laserPrinter', 3: 'formPrinter' };
        request('PUT', 'testprint', {
            type: type,
            printer: document.getElementById(names[type]).value,
            format: testFormats[parseInt(document.getElementById('thermalFormat').value, 10)]
        }, function (text) { message(text || 'The test page was sent.'); });
    }

    function showLog() {
        request('GET', 'log', undefined, function (text) {
            document.getElementById('printerLog').textContent = text || 'The log is empty.';
        });
    }

    window.addEventListener('load', load);
    return { save: save, test: test, showLog: showLog };
})();
