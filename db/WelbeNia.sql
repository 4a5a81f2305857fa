-- The WelbeNia database for MariaDB: the lists the class list report is chosen from, and the procedure
-- SPClassWiseReport that answers each list's flag. Each id parameter is a comma-separated list.
CREATE DATABASE IF NOT EXISTS WelbeNia;
USE WelbeNia;

CREATE TABLE IF NOT EXISTS University (
    UniversityId INT PRIMARY KEY,
    University VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS AcademicYear (
    AcademicYear INT PRIMARY KEY,
    AcademicYearPrint VARCHAR(20) NOT NULL
);

CREATE TABLE IF NOT EXISTS Department (
    DepartmentId INT PRIMARY KEY,
    DepartmentName VARCHAR(200) NOT NULL,
    UniversityId INT NOT NULL REFERENCES University (UniversityId)
);

-- Streams and central streams share one table and one id space, so that a semester list can be asked for
-- either by id.
CREATE TABLE IF NOT EXISTS Stream (
    StreamID INT PRIMARY KEY,
    StreamShortName VARCHAR(50) NOT NULL,
    DepartmentId INT NOT NULL REFERENCES Department (DepartmentId),
    IsCentral BOOL NOT NULL DEFAULT 0
);

-- A semester row for each stream that has it.
CREATE TABLE IF NOT EXISTS Semester (
    SemesterID INT NOT NULL,
    SemesterName VARCHAR(50) NOT NULL,
    StreamID INT NOT NULL REFERENCES Stream (StreamID),
    PRIMARY KEY (SemesterID, StreamID)
);

DELIMITER //
CREATE OR REPLACE PROCEDURE SPClassWiseReport(IN flag VARCHAR(50), IN UnivId TEXT, IN DeptId TEXT, IN Stream TEXT)
BEGIN
    CASE flag
    WHEN 'SelectMBAMCAUni' THEN
        SELECT University, UniversityId FROM University ORDER BY University;
    -- The newest year comes first, as the report selects the first one.
    WHEN 'SelectMBAMCAYear' THEN
        SELECT AcademicYearPrint, AcademicYear FROM AcademicYear ORDER BY AcademicYear DESC;
    WHEN 'SelectMBAMCADept' THEN
        SELECT DepartmentName, DepartmentId FROM Department WHERE FIND_IN_SET(UniversityId, UnivId) ORDER BY DepartmentName;
    WHEN 'SelectMBAMCAStream' THEN
        SELECT StreamShortName, StreamID FROM Stream WHERE NOT IsCentral AND FIND_IN_SET(DepartmentId, DeptId) ORDER BY StreamShortName;
    WHEN 'SelectMBAMCACentralStream' THEN
        SELECT StreamShortName AS CentralStreamShortName, StreamID AS CentralStreamId FROM Stream WHERE IsCentral AND FIND_IN_SET(DepartmentId, DeptId) ORDER BY StreamShortName;
    WHEN 'SelectMBAMCASemester' THEN
        SELECT DISTINCT SemesterName, SemesterID FROM Semester WHERE FIND_IN_SET(StreamID, Stream) ORDER BY SemesterID;
    END CASE;
END//
DELIMITER ;

CREATE USER IF NOT EXISTS 'welbenia'@'localhost' IDENTIFIED BY 'welbenia';
GRANT ALL ON WelbeNia.* TO 'welbenia'@'localhost';
