-- The device database of the enrolment pages, the inventory service and the mobile management
-- service (the VistaDB database, here a SQLite file opened through stubs/VistaDB).
CREATE TABLE IF NOT EXISTS Device (
    DeviceID NVARCHAR(100) NOT NULL PRIMARY KEY,
    UDID NVARCHAR(100),
    UserID NVARCHAR(100),
    Domain NVARCHAR(100),
    PlatformType INT,
    ManagementServer NVARCHAR(100),
    Enrolled INT,
    Managed BIT NOT NULL DEFAULT 0,
    Registered BIT NOT NULL DEFAULT 0,
    EASID NVARCHAR(100),
    Email NVARCHAR(100),
    AgentToken NVARCHAR(256),
    AuthToken NVARCHAR(256),
    MDMToken NVARCHAR(256),
    MDMMagic NVARCHAR(256),
    UnlockToken NTEXT,
    InventoryData NTEXT
);
CREATE TABLE IF NOT EXISTS Inventory (
    DeviceID NVARCHAR(100) NOT NULL,
    InventoryType NVARCHAR(100) NOT NULL,
    InventoryData NTEXT,
    PRIMARY KEY (DeviceID, InventoryType)
);
