-- The server library's database (SQLite). Keys are identity columns the database fills.
CREATE TABLE Company (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, email TEXT, contactinfo TEXT, createdate DATETIME, lastupdate DATETIME);
CREATE TABLE Application (id INTEGER PRIMARY KEY AUTOINCREMENT, companyid INTEGER, name TEXT, description TEXT, createdate DATETIME, lastupdate DATETIME);
CREATE TABLE Category (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, parentid INTEGER, companyid INTEGER, createdate DATETIME, lastupdate DATETIME);
CREATE TABLE Manifest (id INTEGER PRIMARY KEY AUTOINCREMENT, companyid INTEGER, appid INTEGER, version TEXT, finalversion TEXT, name TEXT, description TEXT, packagesize INTEGER, scmversion TEXT, rebootrequired INTEGER, backupfiles INTEGER, createdate DATETIME, createdby TEXT, lastupdate DATETIME);
CREATE TABLE ManifestItem (id INTEGER PRIMARY KEY AUTOINCREMENT, companyid INTEGER, name TEXT, action TEXT, type TEXT, sequence INTEGER, version TEXT, scmversion TEXT, registrytarget TEXT, filesize INTEGER, filename TEXT, targetpath TEXT, args TEXT, createdby TEXT, createdate DATETIME, lastupdate DATETIME);
CREATE TABLE Users (id INTEGER PRIMARY KEY AUTOINCREMENT, companyid INTEGER, userid TEXT, password TEXT, role TEXT, firstname TEXT, minit TEXT, lastname TEXT, contactinfo TEXT, createdate DATETIME, lastupdate DATETIME);
CREATE TABLE ManifestManifestItem (manifestid INTEGER, manifestitemid INTEGER);
CREATE TABLE CategoryManifestItem (categoryid INTEGER, manifestitemid INTEGER);
