// The agent's settings page: tab switching and the HubCapp connection settings
// (hubcap/settings get and put, hubcap/validserver).

function agentRequest(method, url, data, done) {
    var request = new XMLHttpRequest();
    request.open(method, url);
    request.onload = function () {
        if (request.status === 200) {
            done(request.responseText ? JSON.parse(request.responseText) : null);
        } else {
            done(null, 'Request failed (' + request.status + ')');
        }
    };
    request.onerror = function () { done(null, 'The agent did not answer.'); };
    request.send(data === undefined ? null : JSON.stringify(data));
}

function showPage(name) {
    var titles = document.querySelectorAll('#tabs li[data-pagename]');
    for (var i = 0; i < titles.length; i++) {
        titles[i].classList.toggle('active', titles[i].getAttribute('data-pagename') === name);
    }
    var pages = document.querySelectorAll('#pages > .inner-content-wrap');
    for (var j = 0; j < pages.length; j++) {
        pages[j].classList.toggle('content-hidden', pages[j].id !== name);
    }
}

function showEnabledTabs(enabledTabs) {
    var titles = document.querySelectorAll('#tabs li[data-pagename]');
    for (var i = 0; i < titles.length; i++) {
        var enabled = enabledTabs.indexOf(titles[i].getAttribute('data-pagename')) >= 0;
        titles[i].style.display = enabled ? '' : 'none';
    }
}

function loadHubSettings() {
    agentRequest('GET', 'hubcap/settings', undefined, function (settings, error) {
        if (!settings) {
            document.getElementById('hubcap-message').textContent = error;
            return;
        }
        document.getElementById('HubCappServer').value = settings.HubCappServer || '';
        document.getElementById('HubCappLicense').value = settings.HubCappLicense || '';
        document.getElementById('HubCappMachine').value = settings.HubCappMachine || '';
        document.getElementById(settings.UserConfig ? 'UserConfigUser' : 'UserConfigMachine').checked = true;
        document.getElementById('MachineName').textContent = settings.MachineName;
        document.getElementById('Connected').textContent = settings.Connected ? 'Connected' : 'Not connected';
    });
    agentRequest('GET', 'hubcap/validserver', undefined, function (valid) {
        document.getElementById('hubcap-version').classList.toggle('content-hidden', valid !== false);
    });
}

function saveHubSettings(event) {
    event.preventDefault();
    var settings = {
        HubCappServer: document.getElementById('HubCappServer').value,
        HubCappLicense: document.getElementById('HubCappLicense').value,
        HubCappMachine: document.getElementById('HubCappMachine').value,
        UserConfig: document.getElementById('UserConfigUser').checked
    };
    var message = document.getElementById('hubcap-message');
    message.textContent = 'Connecting...';
    agentRequest('PUT', 'hubcap/settings', settings, function (status, error) {
        if (!status) {
            message.textContent = error;
            return;
        }
        message.textContent = status.errorMessage ? status.errorMessage : 'Saved.';
        message.className = status.errorMessage ? 'error' : '';
        showEnabledTabs(status.enabledTabs || []);
        loadHubSettings();
    });
}

document.addEventListener('DOMContentLoaded', function () {
    var titles = document.querySelectorAll('#tabs li[data-pagename]');
    for (var i = 0; i < titles.length; i++) {
        titles[i].addEventListener('click', function () { showPage(this.getAttribute('data-pagename')); });
    }
    document.getElementById('hubcap-settings').addEventListener('submit', saveHubSettings);
    loadHubSettings();
});
