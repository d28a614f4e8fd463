// Postal Meter settings tab: reads and saves the settings under postalmeter/ and runs its requests.
(function () {
    'use strict';

    function el(id) {
        return document.getElementById(id);
    }

    function show(text) {
        el('pm-result').textContent = text || '';
    }

    // A refused request answers its failure text where one is given.
    function request(resource, method, body, failure) {
        return fetch('postalmeter/' + resource, { method: method, body: body }).then(function (response) {
            return response.ok || failure === undefined ? response.text() : failure;
        });
    }

    function settings() {
        return JSON.stringify({
            CurrentType: parseInt(el('pm-type').value, 10),
            CurrentConnectionType: parseInt(el('pm-connection').value, 10),
            CurrentComPort: el('pm-port').value,
            CurrentName: el('pm-name').value,
            CurrentDescription: el('pm-description').value,
            CurrentBatchModeTimeout: parseInt(el('pm-timeout').value, 10) || 0,
            CurrentLogStatus: el('pm-log').checked
        });
    }

    function load() {
        request('settings', 'GET').then(function (text) {
            var s = JSON.parse(text);
            el('pm-type').value = s.CurrentType;
            el('pm-connection').value = s.CurrentConnectionType;
            el('pm-port').value = s.CurrentComPort || '';
            el('pm-name').value = s.CurrentName || '';
            el('pm-description').value = s.CurrentDescription || '';
            el('pm-timeout').value = s.CurrentBatchModeTimeout;
            el('pm-log').checked = s.CurrentLogStatus;
        });
    }

    function fillPorts(text) {
        var list = el('pm-ports');
        list.innerHTML = '';
        text.split(',').filter(Boolean).forEach(function (name) {
            var option = document.createElement('option');
            option.value = name;
            list.appendChild(option);
        });
        show(text ? 'Found: ' + text : 'None found');
    }

    function start() {
        if (!el('pm-form')) {
            return;
        }
        el('pm-save').onclick = function () {
            request('settings', 'PUT', settings()).then(function (text) {
                show(text || 'Postal Meter settings saved');
            });
        };
        el('pm-test').onclick = function () {
            show('Testing...');
            request('testconnection', 'PUT', settings()).then(show);
        };
        el('pm-showlog').onclick = function () {
            request('log', 'GET').then(show);
        };
        el('pm-serialports').onclick = function () {
            request('getserialports', 'GET').then(fillPorts);
        };
        el('pm-meters').onclick = function () {
            request('getconnectplusmeters', 'PUT', settings()).then(fillPorts);
        };
        el('pm-import').onchange = function () {
            var file = this.files[0];
            if (file) {
                file.text().then(function (xml) {
                    return request('import', 'PUT', xml, 'Import failed.');
                }).then(show);
            }
        };
        load();
    }

    if (document.readyState === 'loading') {
        document.addEventListener('DOMContentLoaded', start);
    } else {
        start();
    }
})();
