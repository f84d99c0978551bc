<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>登入</title>
    <script src="node_modules/jquery/tmp/jquery.js"></script>
</head>
<body>
    <form id="formLogin">
        帳號 <input id="txtid" /> 密碼 <input id="txtpwd" type="password" />
        <span id="spanSystype"></span>
        <input id="btnLogin" type="submit" value="登入" />
        <div id="divMsg" style="color:red"></div>
    </form>
    <script>
        // 呼叫 loginModule 檢查帳號密碼 (密碼以 POST 傳送)；true_驗證碼_系統 時轉至 loginModule 完成登入
        function checkLogin() {
            var id = $('#txtid').val(), select = $('#ddlSystype').val() || '';
            $.post('Common/UserControls/loginModule.aspx?' + $.param({ txtid: id, select: select }), { txtpwd: $('#txtpwd').val() }, function (data) {
                if (data.indexOf('changePWD,') == 0) {
                    location.href = data.substring('changePWD,'.length);
                } else if (data.indexOf('<select') == 0) {
                    $('#spanSystype').html('系統 ' + data);
                } else if (data.indexOf('true_') == 0) {
                    var from = (location.search.match(/[?&]from=([^&]*)/) || [])[1];
                    location.href = 'Common/UserControls/loginModule.aspx?' + $.param({
                        txtid: id, code: data.split('_')[1], select: data.split('_')[2],
                        from: from ? decodeURIComponent(from.replace(/\+/g, ' ')) : location.href
                    });
                } else {
                    $('#divMsg').text(data);
                }
            });
            return false;
        }
        $('#formLogin').submit(checkLogin);
        $('#spanSystype').on('change', '#ddlSystype', checkLogin);
    </script>
</body>
</html>
