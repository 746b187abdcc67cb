-- Applied by DbHelper when the database file does not exist yet. Dates are local time text 'yyyy-MM-dd HH:mm:ss'.
CREATE TABLE Users (
    UserId INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstName TEXT NOT NULL DEFAULT '',
    LastName TEXT NOT NULL DEFAULT '',
    UserName TEXT UNIQUE,
    Email TEXT,
    MobilePhone TEXT,
    PhoneNumber TEXT,
    DeviceId TEXT,
    EmployeeCode TEXT,
    UserStatusId INTEGER NOT NULL DEFAULT 1,
    PasswordHash TEXT,
    PasswordSalt TEXT,
    Role TEXT,
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE ChainStores (
    ChainStoreId INTEGER PRIMARY KEY AUTOINCREMENT,
    ChainStoreName TEXT NOT NULL UNIQUE
);

CREATE TABLE Stores (
    StoreId INTEGER PRIMARY KEY AUTOINCREMENT,
    StoreName TEXT NOT NULL UNIQUE,
    Alias TEXT,
    StoreCode TEXT,
    PhoneNumber TEXT,
    Street1 TEXT,
    Street2 TEXT,
    District TEXT,
    City TEXT,
    Province TEXT,
    Latitude DOUBLE NOT NULL DEFAULT 0,
    Longitude DOUBLE NOT NULL DEFAULT 0,
    ImportanceLevel INTEGER NOT NULL DEFAULT 0,
    ChainStoreId INTEGER NOT NULL DEFAULT 0,
    ManagerId INTEGER NOT NULL DEFAULT 0,
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE Tasks (
    TaskId INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL,
    StoreId INTEGER NOT NULL,
    Description TEXT NOT NULL DEFAULT '',
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

-- CheckInType: 1 TaskCheckIn, 2 SingleCheckIn, 3 OnBreak, 4 PhotosTaken
CREATE TABLE CheckIns (
    CheckInId INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL,
    StoreId INTEGER,
    TaskId INTEGER NOT NULL DEFAULT 0,
    CheckInType INTEGER NOT NULL,
    Latitude DOUBLE NOT NULL DEFAULT 0,
    Longitude DOUBLE NOT NULL DEFAULT 0,
    Notes TEXT,
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE Photos (
    PhotoId INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL,
    StoreId INTEGER NOT NULL,
    FileName TEXT NOT NULL,
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

CREATE TABLE Issues (
    IssueId INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL,
    StoreId INTEGER NOT NULL,
    IssueDescription TEXT NOT NULL DEFAULT '',
    CreatedAt TEXT NOT NULL DEFAULT (datetime('now', 'localtime'))
);

-- ShortCap: the initials of the district's pinyin, matched by the district autocomplete.
CREATE TABLE Districts (
    DistrictName TEXT NOT NULL,
    ShortCap TEXT NOT NULL
);

INSERT INTO ChainStores (ChainStoreName) VALUES ('物美');

INSERT INTO Districts (DistrictName, ShortCap) VALUES
    ('和平区', 'hpq'), ('河东区', 'hdq'), ('河西区', 'hxq'), ('南开区', 'nkq'), ('河北区', 'hbq'), ('红桥区', 'hqq'),
    ('东丽区', 'dlq'), ('西青区', 'xqq'), ('津南区', 'jnq'), ('北辰区', 'bcq'), ('武清区', 'wqq'), ('宝坻区', 'bdq'),
    ('滨海新区', 'bhxq'), ('宁河区', 'nhq'), ('静海区', 'jhq'), ('蓟州区', 'jzq');
