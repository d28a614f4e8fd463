// WebCam settings tab: fills the device and resolution lists from webcam/settings, saves the
// choice there, and test-captures the chosen values through webcam/capture.
(function ()
{
    var devices = [];

    function byId(id)
    {
        return document.getElementById(id);
    }

    function showMessage(text, isError)
    {
        var message = byId('webcam-message');
        message.textContent = text;
        message.style.color = isError ? 'red' : '';
    }

    function request(method, url, body, done)
    {
        var xhr = new XMLHttpRequest();
        xhr.open(method, url);
        xhr.onload = function ()
        {
            if (xhr.status >= 200 && xhr.status < 300)
            {
                done(xhr.responseText);
            }
            else
            {
                showMessage(xhr.responseText || xhr.statusText || 'The request failed.', true);
            }
        };
        xhr.onerror = function ()
        {
            showMessage('The agent did not answer.', true);
        };
        xhr.send(body === undefined ? null : JSON.stringify(body));
    }

    function selectedDevice()
    {
        return devices[byId('webcam-device').selectedIndex];
    }

    function resolutionOffset()
    {
        return Math.max(byId('webcam-resolution').selectedIndex, 0);
    }

    // The resolution list follows the chosen device; the station pseudo-device has none and
    // shows the address field instead.
    function fillResolutions(selected)
    {
        var device = selectedDevice();
        var list = byId('webcam-resolution');
        var resolutions = (device && device.Resolutions) || [];
        var station = !!(device && device.QubeVu);
        list.innerHTML = '';
        resolutions.forEach(function (resolution, index)
        {
            var option = document.createElement('option');
            option.value = index;
            option.textContent = resolution.Width + ' x ' + resolution.Height;
            list.appendChild(option);
        });
        list.selectedIndex = selected < resolutions.length ? selected : 0;
        byId('webcam-resolution-row').style.display = station ? 'none' : '';
        byId('webcam-address-row').style.display = station ? '' : 'none';
    }

    function load()
    {
        request('GET', 'webcam/settings', undefined, function (text)
        {
            var settings = JSON.parse(text);
            var list = byId('webcam-device');
            devices = settings.Devices || [];
            list.innerHTML = '';
            devices.forEach(function (device)
            {
                var option = document.createElement('option');
                option.value = device.ID;
                option.innerHTML = device.Name;
                list.appendChild(option);
            });
            list.value = settings.DeviceID;
            if (list.selectedIndex < 0)
            {
                list.selectedIndex = 0;
            }
            fillResolutions(settings.Resolution);
            byId('webcam-userconfig').checked = settings.UserConfig;
        });
    }

    function save()
    {
        request('PUT', 'webcam/settings',
            {
                DeviceID: byId('webcam-device').value,
                Resolution: resolutionOffset(),
                UserConfig: byId('webcam-userconfig').checked
            },
            function ()
            {
                showMessage('Settings saved.', false);
            });
    }

    function capture()
    {
        var image = byId('webcam-image');
        image.style.display = 'none';
        showMessage('Capturing...', false);
        request('POST', 'webcam/capture',
            {
                Device: byId('webcam-device').value,
                ResolutionOffset: resolutionOffset(),
                QubeVuAddress: byId('webcam-address').value
            },
            function (text)
            {
                if (text)
                {
                    image.src = text;
                    image.style.display = '';
                    showMessage('', false);
                }
                else
                {
                    showMessage('No image was captured.', true);
                }
            });
    }

    function init()
    {
        byId('webcam-device').addEventListener('change', function ()
        {
            fillResolutions(0);
        });
        byId('webcam-save').addEventListener('click', save);
        byId('webcam-capture').addEventListener('click', capture);
        load();
    }

    if (document.readyState === 'loading')
    {
        document.addEventListener('DOMContentLoaded', init);
    }
    else
    {
        init();
    }
})();
