// 網站共用的前端函式 (選單與表單控制項的 Script 所呼叫)

// 瀏覽器種類：ie6、ie8、chrome 或 other
function browserType() {
    var ua = navigator.userAgent;
    if (ua.indexOf('MSIE 6') > -1) return 'ie6';
    if (ua.indexOf('MSIE 8') > -1) return 'ie8';
    if (ua.indexOf('Chrome') > -1) return 'chrome';
    return 'other';
}

function getBrowserWidth() {
    return $(window).width();
}

function getBrowserHeight() {
    return $(window).height();
}

// 網站根網址，例：http://127.0.0.1:8080/erp/
function getSiteName() {
    return location.protocol + '//' + location.host + '/' + location.pathname.split('/')[1] + '/';
}

// 以 jQuery UI 對話框開啟 url
function newPageDialog(id, title, url, width, height) {
    var dialog = $('#' + id);
    if (dialog.length == 0) {
        dialog = $('<div id="' + id + '"><iframe frameborder="0" style="width:100%;height:100%"></iframe></div>').appendTo('body');
    }
    dialog.find('iframe').attr('src', url);
    dialog.dialog({ title: title, width: parseInt(width, 10), height: parseInt(height, 10), modal: true });
}

// 字串長度，全形字元算 2
function countLength(text) {
    var length = 0;
    for (var i = 0; i < text.length; i++) {
        length += text.charCodeAt(i) > 255 ? 2 : 1;
    }
    return length;
}

// 取字串開頭至長度 maxLength (全形字元算 2)
function subStr(text, maxLength) {
    var length = 0;
    for (var i = 0; i < text.length; i++) {
        length += text.charCodeAt(i) > 255 ? 2 : 1;
        if (length > maxLength) return text.substring(0, i);
    }
    return text;
}

// 頁面在框架中時，框架高度配合內容
function setFrameSize() {
    if (window.frameElement) {
        $(window.frameElement).height($(document).height());
    }
}

// 下載檔案庫 (程式 00-00-04) 的檔案
function doDownload(fileSn) {
    location.href = getSiteName() + 'Modules/System/mnt/System_mnt_00_00_04_detail.aspx?action=Download&filesn=' + encodeURIComponent(fileSn);
}

// IE6 的下拉選單需墊 iframe 才能蓋過 select；其他瀏覽器不需要
$.fn.bgIframe = function () {
    return this;
};
