-- 範例資料；密碼見 README
INSERT INTO SYS_INI VALUES ('LTC', '長照系統'), ('HR', '人事系統'), ('NUR', '護理系統');

INSERT INTO SYS_USERBASE VALUES
    ('nurse01', 'QAK0EkbEwTRzcj4MSRdEVQ==', '1100101', '1991231', 'LTC', 'nurse'),
    ('nurse02', 'GDzYnKWwhgNVFGoEQsyiXg==', '1100101', '1991231', 'LTC,HR', 'nurse'),
    ('staff03', 'jd1DjjaPKHoQPnBtmDj59g==', '1100101', '1991231', 'LTC', 'nurse'),
    ('start04', 'sprRgaQPI0pco5/JT/GPuA==', '1991231', '1991231', 'LTC', 'nurse'),
    ('expire05', 'qa6LjP2MOA33zBwL7LqBqA==', '1000101', '1101231', 'LTC', 'nurse'),
    ('admin', 'QZ2PJH8j0vEoSwIvRFQkEQ==', '1000101', '1991231', 'LTC', 'administrator');

INSERT INTO SYS_PGM (PGM_ID, PGM_NAME, PGM_URL, PGM_SITEMAPURL, PGM_PARENT, PGM_OPEN, PGM_SYSTYPE, PGM_KIND, PGM_INMENU, PGM_TESTING, PGM_ORDER) VALUES
    ('01-00-00', '住民管理', NULL, NULL, '', '0', 'LTC', 1, 'y', '0', 1),
    ('01-01-00', '住民資料', 'Modules/Care/Care_01_01.aspx', 'Modules/Care/Care_01_01.aspx?sitemap=1', '01-00-00', '0', 'LTC', 1, 'y', '0', 1),
    ('01-01-01', '住民照片', 'Modules/Care/Care_01_01_01.aspx', 'Modules/Care/Care_01_01_01.aspx?sitemap=1', '01-01-00', '0', 'LTC', 1, 'y', '0', 1),
    ('01-02-00', '衛教資料', 'Modules/Care/Care_01_02.aspx', 'Modules/Care/Care_01_02.aspx?sitemap=1', '01-00-00', '1', 'LTC', 1, 'y', '0', 2),
    ('01-03-00', '測試中程式', 'Modules/Care/Care_01_03.aspx', 'Modules/Care/Care_01_03.aspx', '01-00-00', '0', 'LTC', 1, 'y', '1', 3),
    ('01-04-00', '未授權程式', 'Modules/Care/Care_01_04.aspx', 'Modules/Care/Care_01_04.aspx', '01-00-00', '0', 'LTC', 1, 'y', '0', 4),
    ('02-00-00', '照護紀錄', NULL, NULL, '02-00-00', '0', 'LTC', 1, 'y', '0', 2),
    ('02-01-00', '每日紀錄', 'Modules/Care/Care_02_01.aspx', 'Modules/Care/Care_02_01.aspx?sitemap=1', '02-00-00', '0', 'LTC', 1, 'y', '0', 1),
    ('03-00-00', '公告', 'Modules/Main/News.aspx', NULL, NULL, '0', 'LTC', 1, 'y', '0', 3),
    ('04-00-00', '空目錄', NULL, NULL, '', '0', 'LTC', 1, 'y', '0', 4),
    ('09-00-00', '系統管理', NULL, NULL, '', '0', 'LTC', 2, 'y', '0', 9),
    ('09-01-00', '使用者管理', 'Modules/System/mnt/System_mnt_09_01.aspx', 'Modules/System/mnt/System_mnt_09_01.aspx?sitemap=1', '09-00-00', '0', 'LTC', 2, 'y', '0', 1),
    ('00-00-04', '檔案庫', 'Modules/System/mnt/System_mnt_00_00_04.aspx', NULL, '09-00-00', '0', 'LTC', 2, 'n', '0', 2),
    ('H1-00-00', '人事作業', NULL, NULL, '', '0', 'HR', 1, 'y', '0', 1),
    ('H1-01-00', '出勤查詢', 'Modules/Hr/Hr_01_01.aspx', 'Modules/Hr/Hr_01_01.aspx?sitemap=1', 'H1-00-00', '0', 'HR', 1, 'y', '0', 1);

INSERT INTO SYS_PGMGRP VALUES
    ('LTC', '01-00-00', 'nurse'), ('LTC', '01-01-00', 'nurse'), ('LTC', '01-01-01', 'nurse'),
    ('LTC', '01-02-00', 'nurse'), ('LTC', '01-03-00', 'nurse'), ('LTC', '02-00-00', 'nurse'),
    ('LTC', '02-01-00', 'nurse'), ('LTC', '03-00-00', 'nurse'), ('LTC', '04-00-00', 'nurse'),
    ('HR', 'H1-00-00', 'nurse'), ('HR', 'H1-01-00', 'nurse'),
    ('LTC', '01-00-00', 'administrator'), ('LTC', '01-01-00', 'administrator'),
    ('LTC', '09-00-00', 'administrator'), ('LTC', '09-01-00', 'administrator');

INSERT INTO SYS_DEPT VALUES ('A01', '護理部'), ('B01', '社工部'), ('C01', '行政部');

INSERT INTO SYS_SYSINFO VALUES ('S0', '機構公用');
