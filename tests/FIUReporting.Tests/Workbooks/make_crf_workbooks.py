# Writes the CRF workbooks of report 1001 (CCR, counterfeit currency): CRF_Good.xlsx, two reports
# with their branches and six counterfeit notes, and each fault workbook as a few cells of it
# changed. Sheets: CRFBAT (labels in E, values in F2:F26, the same as one row in A30:Y31),
# CRFRPT, CRFBRC, CRFTRN (headers in row 5, data from row 6), KEY0. Run: python3 make_crf_workbooks.py
import os
import xlsx

BATCH = [("ReportType", "CCR"), ("DataStructureVersion", 1), ("ReportingEntityName", "Sample Cooperative Bank Ltd"),
         ("ReportingEntityCategory", "BACO"), ("RERegistrationNumber", "RBI/2010/123"), ("FIUREID", "BACOS00001"),
         ("POName", "Asha Rao"), ("PODesignation", "Principal Officer"), ("Address", "12 Market Road"),
         ("City", "Pune"), ("StateCode", "MH"), ("PinCode", 411001), ("CountryCode", "IN"),
         ("Telephone", "020-2550100"), ("Mobile", ""), ("Fax", ""), ("POEmail", "po@samplebank.in"),
         ("BatchNumber", 1), ("BatchDate", "2024-05-06"), ("MonthOfReport", "04"), ("YearOfReport", 2024),
         ("OperationalMode", "P"), ("BatchType", "N"), ("OriginalBatchID", ""), ("ReasonOfRevision", "")]
RPT = (["SrNo", "ReportSerialNum", "NoteCount", "TotalValue", "PoliceInformed", "PoliceReference"],
       [[1, 1, 4, 1000, "Y", "FIR 45/2024"],
        [2, 2, 2, 600, "N", ""]])
BRC = (["SrNo", "ReportSerialNum", "BranchRefNum", "BranchName", "Address", "City", "StateCode", "PinCode",
        "CountryCode", "Telephone", "Mobile", "Fax", "BranchEmail"],
       [[1, 1, "BR0001", "Shivaji Nagar", "5 FC Road", "Pune", "MH", 411005, "IN", "020-2550111", "9876543210", "", "sn@samplebank.in"],
        [2, 2, "BR0002", "Kothrud", "8 Paud Road", "Pune", "MH", 411038, "IN", "020-2550122", "", "", ""]])
TRN = (["SrNo", "ReportSerialNum", "DetectionDate", "CurrencySerialNum", "Denomination", "Remarks"],
       [[1, 1, "2024-04-03", "2AB 123456", 500, "Found in a cash deposit"],
        [2, 1, "2024-04-03", "3CD 234567", 200, ""],
        [3, 1, "2024-04-03", "3CD 234568", 200, ""],
        [4, 1, "2024-04-03", "5EF 345678", 100, ""],
        [5, 2, "2024-04-18", "7GH 456789", 500, ""],
        [6, 2, "2024-04-18", "8JK 567890", 100, "Torn"]])
# KEY0: a header row, then per column the rule, its sheet, its description and the results.
KEY0 = [["Check1", "Check2", "Check3"], ["K1", "K2", "K3"], ["CRFRPT", "CRFBRC", "CRFTRN"],
        ["ReportSerialNum is unique", "Each report has one branch", "Each note names a report"],
        ["TRUE", "TRUE", "TRUE"]]

def table(title, header, rows):
    cells = {"A1": title}
    for r, values in enumerate([header] + rows):
        for c, v in enumerate(values):
            cells[xlsx.col_letters(c + 1) + str(r + 5)] = v
    return cells

def workbook(name, fixes={}):
    bat = {"A1": "CRFBAT - batch details (values in column F)"}
    for i, (tag, value) in enumerate(BATCH):
        col = xlsx.col_letters(i + 1)
        bat.update({"E%d" % (i + 2): tag, "F%d" % (i + 2): value, col + "30": tag, col + "31": "=F%d" % (i + 2)})
    key0 = {xlsx.col_letters(c + 1) + str(r + 1): v for r, row in enumerate(KEY0) for c, v in enumerate(row)}
    sheets = [("CRFBAT", bat), ("CRFRPT", table("CRFRPT - reports", *RPT)), ("CRFBRC", table("CRFBRC - branches", *BRC)),
              ("CRFTRN", table("CRFTRN - counterfeit notes", *TRN)), ("KEY0", key0)]
    for sheet, cells in sheets:
        cells.update(fixes.get(sheet, {}))
    xlsx.write(os.path.join(os.path.dirname(os.path.abspath(__file__)), name), sheets)

workbook("CRF_Good.xlsx")
# One XSD fault per line: batch ReasonOfRevision, POAddress PinCode, a blank mandatory name; a
# report (serial number 0, on all its rows) and its summary; a branch (BranchDetails and
# BranchAddress); a note.
workbook("CRF_SchemaErrors.xlsx", {"CRFBAT": {"F26": "Z", "F13": "41100", "F4": ""}, "CRFRPT": {"B7": 0, "E7": "Yes"},
                                   "CRFBRC": {"B7": 0, "D6": "", "H7": "ABC"}, "CRFTRN": {"E9": 300, "B10": 0, "B11": 0}})
# One finding of each data-quality rule of CCR.xslt.
workbook("CRF_DqrErrors.xlsx", {"CRFBAT": {"F20": "2099-01-15", "F21": "02", "F22": 2099}, "CRFRPT": {"C6": 5, "D7": 700},
                                "CRFBRC": {"I7": "NP"}, "CRFTRN": {"C11": "2099-02-01"}})
