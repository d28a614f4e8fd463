// The scale settings tab: reads scale/settings into the form and puts the form back.
var scaleConfig = {
    element: function (id) {
        return document.getElementById(id);
    },

    fill: function (select, names) {
        select.innerHTML = '';
        for (var i = 0; i < names.length; i++) {
            var option = document.createElement('option');
            option.value = i;
            option.text = names[i];
            select.appendChild(option);
        }
    },

    load: function () {
        var request = new XMLHttpRequest();
        request.open('GET', 'scale/settings');
        request.onload = function () {
            var s = JSON.parse(request.responseText);
            var e = scaleConfig.element;
            scaleConfig.fill(e('scaleInterface'), s.Interfaces);
            scaleConfig.fill(e('scaleModel'), s.Scales);
            e('scalePorts').innerHTML = '';
            for (var i = 0; i < s.SerialPorts.length; i++) {
                var option = document.createElement('option');
                option.value = s.SerialPorts[i];
                e('scalePorts').appendChild(option);
            }
            e('scaleInterface').value = s.CurrentInterface;
            e('scaleModel').value = s.CurrentScale;
            e('scalePort').value = s.CurrentSerialPort;
            e('scaleBPS').value = s.CurrentBPS;
            e('scaleParity').value = s.CurrentParity;
            e('scaleDataBits').value = s.CurrentDataBits;
            e('scaleStopBits').value = s.CurrentStopBits;
            e('scaleTx').value = s.TxExpression;
            e('scaleRx').value = s.RxExpression;
            e('scaleDevicePath').value = s.CurrentDevicePath;
            e('scaleHostName').value = s.CurrentHostName;
            e('scaleLog').checked = s.CurrentLogStatus;
            e('scaleUser').checked = s.UserConfig;
            scaleConfig.show();
        };
        request.send();
    },

    // Shows only the fields of the chosen interface (and the generic driver's formats).
    show: function () {
        var e = scaleConfig.element;
        var name = e('scaleInterface').options.length ? e('scaleInterface').options[e('scaleInterface').selectedIndex].text : '';
        var model = e('scaleModel').options.length ? e('scaleModel').options[e('scaleModel').selectedIndex].text : '';
        e('scaleSerial').style.display = name == 'Serial' ? '' : 'none';
        e('scaleGeneric').style.display = model == 'GenericDriver' ? '' : 'none';
        e('scaleUSB').style.display = name == 'USB' ? '' : 'none';
        e('scaleQubeVu').style.display = name == 'QubeVu' ? '' : 'none';
    },

    save: function () {
        var e = scaleConfig.element;
        var s = {
            CurrentInterface: Number(e('scaleInterface').value),
            CurrentScale: Number(e('scaleModel').value),
            CurrentSerialPort: e('scalePort').value,
            CurrentBPS: Number(e('scaleBPS').value),
            CurrentParity: Number(e('scaleParity').value),
            CurrentDataBits: Number(e('scaleDataBits').value),
            CurrentStopBits: Number(e('scaleStopBits').value),
            TxExpression: e('scaleTx').value,
            RxExpression: e('scaleRx').value,
            CurrentDevicePath: e('scaleDevicePath').value,
            CurrentHostName: e('scaleHostName').value,
            CurrentLogStatus: e('scaleLog').checked,
            UserConfig: e('scaleUser').checked
        };
        var request = new XMLHttpRequest();
        request.open('PUT', 'scale/settings');
        request.onload = function () {
            e('scaleStatus').textContent = request.status == 200 ? 'Saved.' : 'Not saved.';
        };
        request.send(JSON.stringify(s));
        return false;
    }
};

if (document.readyState == 'loading') {
    document.addEventListener('DOMContentLoaded', scaleConfig.load);
} else {
    scaleConfig.load();
}
