-- 網站使用的系統資料表 (PostgreSQL)
CREATE COLLATION chinese_taiwan_stroke_cs_as (provider = icu, locale = 'zh-Hant-TW-u-co-stroke');

-- 系統
CREATE TABLE SYS_INI (
    INI_SYSTYPE  varchar(10) PRIMARY KEY,
    INI_SYSNAME  varchar(50) NOT NULL
);

-- 程式 (選單)；PGM_PARENT 空白、null 或等於 PGM_ID 者為根目錄
CREATE TABLE SYS_PGM (
    PGM_ID         varchar(20) PRIMARY KEY,
    PGM_NAME       varchar(50) NOT NULL,
    PGM_URL        varchar(200),
    PGM_SITEMAPURL varchar(200),
    PGM_PARENT     varchar(20),
    PGM_OPEN       char(1) NOT NULL DEFAULT '0',
    PGM_SYSTYPE    varchar(10) NOT NULL,
    PGM_KIND       int NOT NULL DEFAULT 1,
    PGM_INMENU     char(1) NOT NULL DEFAULT 'y',
    PGM_ENABLED    char(1) NOT NULL DEFAULT 'y',
    PGM_TESTING    char(1) NOT NULL DEFAULT '0',
    PGM_ORDER      int NOT NULL DEFAULT 0
);

-- 群組可使用的程式
CREATE TABLE SYS_PGMGRP (
    PG_SYSTYPE varchar(10) NOT NULL,
    PG_PGMID   varchar(20) NOT NULL,
    PG_GRPID   varchar(20) NOT NULL,
    PRIMARY KEY (PG_SYSTYPE, PG_PGMID, PG_GRPID)
);

-- 使用者；UB_PWD 為 AES 加密的 Base64 文字，日期為民國 yyyMMdd，UB_SYSTYPE 以逗號分隔
CREATE TABLE SYS_USERBASE (
    UB_USERID    varchar(20) PRIMARY KEY,
    UB_PWD       varchar(100) NOT NULL,
    UB_STARTDATE varchar(7),
    UB_ENDDATE   varchar(7),
    UB_SYSTYPE   varchar(100) NOT NULL,
    UB_GRPID     varchar(100) NOT NULL
);

-- 登入驗證碼
CREATE TABLE SYS_CONFIRM (
    CF_USERID varchar(20) NOT NULL,
    CF_RADOM  varchar(20) NOT NULL
);

-- 部門
CREATE TABLE SYS_DEPT (
    DPT_DEPTCODE varchar(10) PRIMARY KEY,
    DPT_DEPTNAME varchar(50) NOT NULL
);

-- 公用檔案庫
CREATE TABLE SYS_SYSINFO (
    SI_CODE varchar(10) PRIMARY KEY,
    SI_NAME varchar(50) NOT NULL
);
