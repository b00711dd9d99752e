// 分页跳转：url 以 pageindex= 结尾
function gotoSkip(url) {
    var index = document.getElementById('skip').value;
    if (index.length > 0) {
        window.location.href = url + index;
    }
}

// 显示编辑层
function switchTurnON(layerId) {
    document.getElementById(layerId).style.display = 'block';
}

// 按名称依次填写编辑层的字段
function setitmes(names, values) {
    for (var i = 0; i < names.length; i++) {
        document.getElementById(names[i]).value = values[i];
    }
}

// 填写模块编辑层；模块自己的权限位不在空闲位列表中，先补上
function editModule(id, name, caption, bit, remark) {
    setitmes(['mid', 'mname', 'mcaption', 'mremark'], [id, name, caption, remark]);
    var select = document.getElementById('mpriorityBit');
    for (var i = 0; i < select.options.length; i++) {
        if (select.options[i].value == String(bit)) {
            select.value = String(bit);
            return;
        }
    }
    select.options.add(new Option(String(bit), String(bit)));
    select.value = String(bit);
}
